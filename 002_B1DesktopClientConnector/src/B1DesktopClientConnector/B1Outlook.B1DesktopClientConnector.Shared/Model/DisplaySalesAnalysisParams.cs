/*
 * Carries a sales analysis request: database, card code, analysis type and a From–To date range.
 * Setters are private and there is no empty constructor, so every value is fixed once the object
 * is constructed.
 */
using System;

namespace B1ClientConnector.Shared.Model
{
    public class DisplaySalesAnalysisParams
    {
        public string Database { get; private set; }
        public string CardCode { get; private set; }
        public SalesAnalysisType SalesAnalysisType { get; private set; }
        public DateTime From { get; private set; }
        public DateTime To { get; private set; }

        public DisplaySalesAnalysisParams(string database, string cardCode, SalesAnalysisType salesAnalysisType, DateTime from, DateTime to)
        {
            Database = database;
            CardCode = cardCode;
            SalesAnalysisType = salesAnalysisType;
            From = from;
            To = to;
        }
    }
}
