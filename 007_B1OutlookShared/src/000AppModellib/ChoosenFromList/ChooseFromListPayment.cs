/*
 * Selection row for a payment document: an int primary key plus a separately stored document
 * number, partner name, document date and due date.
 */
using System;

namespace Common.Model
{
    public class ChooseFromListPayment : ChooseFromList<int>
    {
        public int DocNum { get; set; }
        public string BusinessPartnerName { get; set; }
        public DateTime DocDate { get; set; }
        public DateTime DocDueDate { get; set; }

        public ChooseFromListPayment(int primaryKey, int docNum, string businessPartnerName, DateTime docDate, DateTime docDueDate) : base(primaryKey)
        {
            DocNum = docNum;
            BusinessPartnerName = businessPartnerName;
            DocDate = docDate;
            DocDueDate = docDueDate;
        }
    }
}
