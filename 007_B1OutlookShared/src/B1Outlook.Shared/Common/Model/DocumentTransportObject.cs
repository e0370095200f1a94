/*
 * Carries one full document for JSON through Newtonsoft: header fields, ship and bill addresses,
 * totals, lines and user-defined field data. The full constructor fills every field, while the
 * empty one leaves them at defaults for a deserializer or caller to set. AddRequestInformation
 * stamps the database, object type and key onto an object that already exists. The balance due is
 * not stored but worked out from two totals on each read.
 */
using System;
using System.Collections.Generic;
using Common.Interfaces.Model;
using Elderix.Utilities.Serialization;
using Newtonsoft.Json;

namespace Common.Model
{
    public class DocumentTransportObject : ITransportObject
    {
        public string Database { get; set; }
        public string CardCode { get; set; }
        public string CardName { get; set; }
        public int ContactCode { get; set; }
        /// <summary>
        /// Elements are typed by interface, which Newtonsoft cannot build on its own, so the
        /// converter names UdfUpdateRequest as the concrete type to create.
        /// </summary>
        [JsonConverter(typeof(ConcreteTypeConverter<IUdfUpdateRequest, UdfUpdateRequest>))]
        public List<IUdfUpdateRequest> UdfUpdateRequests { get; set; }
        /// <summary>
        /// Same pattern as above, with UdfValue as the concrete type behind the interface.
        /// </summary>
        [JsonConverter(typeof(ConcreteTypeConverter<IUdfValue, UdfValue>))]
        public List<IUdfValue> UdfValues { get; set; }

        public int PrimaryKey { get; set; }
        public int Number { get; set; }
        public ObjectType ObjectType { get; set; }
        public Status Status { get; set; }
        public string CustomerRefNumber { get; set; }
        public DateTime PostingDate { get; set; }
        public DateTime DeliveryDate { get; set; }
        public DateTime DocumentDate { get; set; }
        public DateTime RequiredDate { get; set; }
        public string DocumentCurrency { get; set; }
        public string Remarks { get; set; }
        public int SalesEmployeeCode { get; set; }
        public int OwnerCode { get; set; }
        public ItemOrService ItemOrService { get; set; }

        public string ShipToAddressCode { get; set; }
        public string ShipToAddress { get; set; }
        public string BillToAddressCode { get; set; }
        public string BillToAddress { get; set; }

        public decimal DiscountPercentage { get; set; }
        public decimal DiscountAmount { get; set; }
        public decimal Freight { get; set; }
        public decimal Tax { get; set; }
        public decimal TotalPaymentDue { get; set; }
        public decimal AppliedAmount { get; set; }
        /// <summary>
        /// Computed on every read: a total of 1000.00 with 400.00 applied gives 600.00, and it goes
        /// negative when more is applied than is due.
        /// </summary>
        public decimal BalanceDue => TotalPaymentDue - AppliedAmount;

        public List<DocumentLine> Lines { get; set; }

        /// <summary>
        /// bpCode and bpName fill CardCode and CardName. Lines keeps the caller's list, but both
        /// UDF lists are copied, so a null for either one makes the List constructor throw
        /// ArgumentNullException.
        /// </summary>
        public DocumentTransportObject(
            string database,
            string bpCode,
            string bpName,
            ObjectType objectType,
            int primaryKey,
            int number,
            Status status,
            int contactCode,
            string customerRefNumber,
            DateTime postingDate,
            DateTime deliveryDate,
            DateTime documentDate,
            DateTime requiredDate,
            string documentCurrency,
            string remarks,
            int salesEmployeeCode,
            int ownerCode,
            ItemOrService itemOrService,
            string shipToAddressCode,
            string shipToAddress,
            string billToAddressCode,
            string billToAddress,
            decimal discountPercentage,
            decimal discountAmount,
            decimal freight,
            decimal tax,
            decimal totalPaymentDue,
            decimal appliedAmount,
            List<DocumentLine> lines,
            List<UdfUpdateRequest> udfUpdateRequests,
            List<UdfValue> udfValues
            )
        {
            Database = database;
            CardCode = bpCode;
            CardName = bpName;
            ObjectType = objectType;
            PrimaryKey = primaryKey;
            Number = number;
            Status = status;
            ContactCode = contactCode;
            CustomerRefNumber = customerRefNumber;
            PostingDate = postingDate;
            DeliveryDate = deliveryDate;
            DocumentDate = documentDate;
            RequiredDate = requiredDate;
            DocumentCurrency = documentCurrency;
            Remarks = remarks;
            SalesEmployeeCode = salesEmployeeCode;
            OwnerCode = ownerCode;
            ItemOrService = itemOrService;
            ShipToAddressCode = shipToAddressCode;
            ShipToAddress = shipToAddress;
            BillToAddressCode = billToAddressCode;
            BillToAddress = billToAddress;
            DiscountPercentage = discountPercentage;
            DiscountAmount = discountAmount;
            Freight = freight;
            Tax = tax;
            TotalPaymentDue = totalPaymentDue;
            AppliedAmount = appliedAmount;
            Lines = lines;
            // The copy is needed because List of the concrete type cannot be assigned to List of
            // the interface, since List is not covariant.
            UdfUpdateRequests = new List<IUdfUpdateRequest>(udfUpdateRequests);
            UdfValues = new List<IUdfValue>(udfValues);
        }

        public DocumentTransportObject() { }

        /// <summary>
        /// Overwrites only the three identifying fields and leaves every other value as it was, so
        /// it can run after the object is filled.
        /// </summary>
        public void AddRequestInformation(string database, ObjectType objectType, int primarykey)
        {
            Database = database;
            ObjectType = objectType;
            PrimaryKey = primarykey;
        }
    }
}
