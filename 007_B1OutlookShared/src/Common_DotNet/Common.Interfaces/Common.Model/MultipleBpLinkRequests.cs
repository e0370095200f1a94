/*
 * Bundles several business partner link requests into one LinkEmailToBusinessPartners transfer.
 * The attribute names BpLinkRequest as the concrete type for the interface-typed list. The list
 * constructor chains to the parameterless one that sets TransferType.
 */
using System.Collections.Generic;
using Elderix.Utilities.Serialization;
using Common.Interfaces.Model;
using Newtonsoft.Json;

namespace Common.Model
{
    public class MultipleBpLinkRequests : IRequest
    {
        [JsonConverter(typeof(ConcreteTypeConverter<IBpLinkRequest, BpLinkRequest>))]
        public List<IBpLinkRequest> LinkRequests { get; set; }
        public TransferDataType TransferType { get; set; }

        public MultipleBpLinkRequests(List<IBpLinkRequest> linkRequests) : this()
        {
            LinkRequests = linkRequests;
        }

        public MultipleBpLinkRequests()
        {
            TransferType = TransferDataType.LinkEmailToBusinessPartners;
        }
    }
}
