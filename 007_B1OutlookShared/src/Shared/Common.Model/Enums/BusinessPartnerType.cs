/*
 * Gives business partner kinds numeric values and XML text, plus alias names that reuse the same
 * three values.
 */
using System.Xml.Serialization;

// ReSharper disable once CheckNamespace
namespace Common.Model
{
    public enum BusinessPartnerType
    {
        /// <summary>
        /// XmlSerializer writes and reads these members as their numbers, so Lead appears as "2"
        /// rather than "Lead".
        /// </summary>
        [XmlEnum("2")]
        Lead = 2,
        [XmlEnum("0")]
        Customer = 0,
        [XmlEnum("1")]
        Supplier = 1,
        BusinessPartner = Customer,
        BUSINESS_PARTNER_LEAD = Lead,
        BUSINESS_PARTNER_CUSTOMER = Customer,
        BUSINESS_PARTNER_SUPPLIER = Supplier,
        Client = Customer,
        Customers = Customer,
        LeadOrProspect = Lead,
        Vendor = Supplier,
    }
}
