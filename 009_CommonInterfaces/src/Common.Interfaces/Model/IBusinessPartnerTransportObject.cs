/*
 * Describes a business partner as a transport object. It carries scalar identity, classification
 * and contact fields, and lists of the partner's related records: addresses, contact people,
 * attachments and extension entries. Every member is settable, so an implementer can be filled
 * field by field.
 */
using Common.Model;
using System.Collections.Generic;

namespace Common.Interfaces.Model
{
    public interface IBusinessPartnerTransportObject : ITransportObject
    {
        string CardCode { get; set; }
        string CardName { get; set; }
        int ContactCode { get; set; }
       
        INumberingSeries NumberingSeries { get; set; }
        BusinessPartnerType BpType { get; set; }
        int Group { get; set; }
        string Currency { get; set; }
        string FederalTaxId { get; set; }
        string Website { get; set; }
        string Email { get; set; }
        string Phone1 { get; set; }
        string Phone2 { get; set; }
        string Fax { get; set; }
        string Mobile { get; set; }
        int SalespersonCode { get; set; }
        string Remarks { get; set; }
        /// <summary>
        /// Address is a list despite its singular name, so one partner can hold several addresses.
        /// </summary>
        List<IAddress> Address { get; set; }
        List<IContactPersonTransportObject> Contacts { get; set; }
       
        Dictionary<int, bool> Properties { get; set; }
        List<IAttachmentModel> Attachments { get; set; }
        List<IUdfEx> UdfExs { get; set; }
        
    }
}
