/*
 * Extends ITransportObject with a Gender, a linked IBusinessPartnerTransportObject, a list of
 * IUdfEx entries and an IsChanged flag.
 */
using System.Collections.Generic;
using Common.Model;

namespace Common.Interfaces.Model
{
    public interface IContactPersonTransportObject : ITransportObject
    {
        Gender Gender { get; set; }
        IBusinessPartnerTransportObject BusinessPartner { get; set; }
        List<IUdfEx> UdfExs { get; set; }
        bool IsChanged { get; set; }
    }
}
