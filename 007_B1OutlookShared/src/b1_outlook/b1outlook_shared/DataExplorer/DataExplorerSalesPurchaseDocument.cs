/*
 * Holds one sales or purchase document row for a Data Explorer list, tagged with its ObjectType.
 * DocTotal is a read-only alias of the local-currency total DocTotalLc, while DocTotalFc is stored
 * separately. Status is worked out on each read by passing StatusCode to
 * DocumentStatusCodeToNameHelper.GetNameFromCode.
 */
using System;
using Common.Interfaces.Model;
using Common.Mappers;

namespace Common.Model.DataExplorer
{
    public class DataExplorerSalesPurchaseDocument
    {
        public ObjectType ObjectType { get; set; }

        public int DocEntry { get; set; }
        public int DocNum { get; set; }

        public string StatusCode { get; set; }

        public string CardCode { get; set; }
        public string CardName { get; set; }

        public DateTime DocDate { get; set; }
        public DateTime DocDueDate { get; set; }
        public string Reference { get; set; }

        public decimal DocTotalLc { get; set; }
        /// <summary>
        /// This has no storage of its own. Setting DocTotalLc to 150 makes DocTotal return 150,
        /// whatever DocTotalFc holds.
        /// </summary>
        public decimal DocTotal { get { return DocTotalLc; } }

        public decimal DocTotalFc { get; set; }

        public string Currency { get; set; }

        public DataExplorerSalesPurchaseDocument(ObjectType objectType, int docEntry, int docNum, string statusCode, string cardCode, string cardName, DateTime docDate, DateTime docDueDate, string reference, decimal docTotalLc, decimal docTotalFc, string currency)
        {
            ObjectType = objectType;
            DocEntry = docEntry;
            DocNum = docNum;
            StatusCode = statusCode;
            CardCode = cardCode;
            CardName = cardName;
            DocDate = docDate;
            DocDueDate = docDueDate;
            Reference = reference;
            DocTotalLc = docTotalLc;
            DocTotalFc = docTotalFc;
            Currency = currency;
        }

        // ReSharper disable once TooManyChainedReferences
        public DataExplorerSalesPurchaseDocument()
        {
        }

        // ReSharper disable once UnusedMember.Global
        // ReSharper disable once TooManyChainedReferences
        public string Status
        {
            // This is not cached, so it follows any later change to StatusCode.
            get { return DocumentStatusCodeToNameHelper.GetNameFromCode(StatusCode); }
        }
    }
}
