/*
 * XmlEnum makes XML carry the digits 0, 1 and 2 instead of the member names.
 */
using System.Xml.Serialization;

namespace B1Outlook.Shared.Model.Response.Objects
{
    public enum BusinessPartnerType
    {
        [XmlEnum("2")]
        Lead = 2,
        [XmlEnum("0")]
        Customer = 0,
        [XmlEnum("1")]
        Supplier = 1,
    }
}
