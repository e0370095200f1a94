/*
 * Production order selection row: an int primary key plus a document number, status, item code and
 * name, and due date. DocNum is stored separately from the key.
 */
using System;

namespace Common.Model
{
    public class ChooseFromListProductionOrder : ChooseFromList<int>
    {
        public int DocNum { get; set; }
        public ProductionOrderStatus Status { get; set; }
        public string ItemCode { get; set; }
        public string ItemName { get; set; }
        public DateTime DocDueDate { get; set; }

        public ChooseFromListProductionOrder(int primaryKey, int docNum, ProductionOrderStatus status, string itemCode, string itemName, DateTime docDueDate) : base(primaryKey)
        {
            DocNum = docNum;
            Status = status;
            ItemCode = itemCode;
            ItemName = itemName;
            DocDueDate = docDueDate;
        }
    }
}
