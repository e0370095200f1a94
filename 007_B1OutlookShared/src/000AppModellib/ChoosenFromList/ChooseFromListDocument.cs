/*
 * Selection row for a document: an int primary key plus a document number, partner name, document
 * date, due date and customer reference.
 */
using System;

namespace Common.Model
{
    public class ChooseFromListDocument : ChooseFromList<int>
    {
        /// <summary>
        /// DocNum is stored apart from PrimaryKey, so the two can hold different values.
        /// </summary>
        public int DocNum { get; set; }
        public string BusinessPartnerName { get; set; }
        public DateTime DocDate { get; set; }
        public DateTime DocDueDate { get; set; }
        public string CustomerReference { get; set; }

        public ChooseFromListDocument(int primaryKey, int docNum, string businessPartnerName, DateTime docDate, DateTime docDueDate, string customerReference) : base(primaryKey)
        {
            DocNum = docNum;
            BusinessPartnerName = businessPartnerName;
            DocDate = docDate;
            DocDueDate = docDueDate;
            CustomerReference = customerReference;
        }
    }
}
