/*
 * Holds one sales stage: its number, step id, description and closing percentage, plus sales,
 * purchase and canceled flags and the source database. The constructor only copies values; it
 * makes no range check on ClosingPercent.
 */
namespace Common.Model
{
    public class B1SalesStage
    {
        public B1SalesStage(int num, int stepId, string description, double closingPercent, bool salesStage, bool purchaseStage, bool canceled, string database)
        {
            Num = num;
            StepId = stepId;
            Description = description;
            ClosingPercent = closingPercent;
            SalesStage = salesStage;
            PurchaseStage = purchaseStage;
            Canceled = canceled;
            Database = database;
        }

        public B1SalesStage()
        {
        }

        public int Num { get; set; }

        public int StepId { get; set; }

        public string Description { get; set; }

        public double ClosingPercent { get; set; }

        public bool SalesStage { get; set; }

        public bool PurchaseStage { get; set; }

        public bool Canceled { get; set; }

        public string Database { get; set; }
    }
}
