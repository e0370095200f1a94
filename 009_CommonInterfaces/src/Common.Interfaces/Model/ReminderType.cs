/*
 * Unit of a reminder's lead time; Minutes (0) is the default.
 */
namespace Common.Interfaces.Model
{
    public enum ReminderType { Minutes, Hours, Days };
}
