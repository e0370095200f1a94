// ReSharper disable InconsistentNaming
namespace ServerComponent.Shared.Model
{
    public enum SapServerTypes
    {
        DstMssql = 1,
        DstDb2 = 2,
        DstSybase = 3,
        DstMssql2005 = 4,
        DstMaxdb = 5,
        DstMssql2008 = 6,
        DstMssql2012 = 7,
        DstMssql2014 =8,
        DstHanadb=9,
        DstMssql2016 = 10,
        DstMssql2017 = 11,
        /// <summary>
        /// Unknown is 0, so an unset SapServerTypes value reads as Unknown even though it is
        /// declared last.
        /// </summary>
        Unknown = 0,
    }
}
