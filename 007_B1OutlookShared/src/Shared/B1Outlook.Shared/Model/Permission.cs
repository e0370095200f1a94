/*
 * Wraps a single Permission value, settable through the constructor or the property.
 */
namespace Common.Model
{
    public class Permissions
    {
        public Permissions(Permission permission)
        {
            this.Permission = permission;
        }

        public Permissions()
        {
        }

        public Permission Permission { get; set; }
    }
}
