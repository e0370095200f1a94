using Common.Interfaces.Model.Activity;

namespace Common.Interfaces.Model
{
    public enum ActivityUpdateSource { Window = 1, Calendar = 2}
}
