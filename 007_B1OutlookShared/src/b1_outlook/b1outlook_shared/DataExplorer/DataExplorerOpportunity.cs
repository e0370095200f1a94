/*
 * Holds one opportunity row for a Data Explorer list, filled either by the full constructor or by
 * the empty constructor plus setters. Status is not stored: each read passes StatusCode to
 * OpportunityStatusCodeToNameHelper.GetName. The decimal amounts are kept exactly as given, and
 * nothing here checks their range.
 */
using System;
using Common.Mappers;

namespace Common.Model.DataExplorer
{
    public class DataExplorerOpportunity
    {
        public int Number { get; set; }
        public string Name { get; set; }
        public string StatusCode { get; set; }

        public string BusinessPartnerCode { get; set; }
        public string BusinessPartnerName { get; set; }

        public string LastSalesEmployee { get; set; }
        public string LastStep { get; set; }

        public decimal ClosingPercentage { get; set; }
        public decimal PotentialAmount { get; set; }

        /// <summary>
        /// If the parameterless constructor is used and this is never set, it stays at
        /// DateTime.MinValue.
        /// </summary>
        public DateTime PredictedClosingDate { get; set; }

        // ReSharper disable once TooManyChainedReferences
        public DataExplorerOpportunity(int number, string name, string statusCode, string businessPartnerCode, string businessPartnerName, string lastSalesEmployee, string lastStep, decimal closingPercentage, decimal potentialAmount, DateTime predictedClosingDate)
        {
            Number = number;
            Name = name;
            StatusCode = statusCode;

            BusinessPartnerCode = businessPartnerCode;
            BusinessPartnerName = businessPartnerName;
            
            LastSalesEmployee = lastSalesEmployee;
            LastStep = lastStep;
            
            ClosingPercentage = closingPercentage;
            PotentialAmount = potentialAmount;
            
            PredictedClosingDate = predictedClosingDate;
        }

        // ReSharper disable once TooManyChainedReferences
        public DataExplorerOpportunity()
        {
        }

        // ReSharper disable once UnusedMember.Global
        // ReSharper disable once TooManyChainedReferences
        public string Status
        {
            // This is recomputed on each read, so it follows later changes to StatusCode.
            get { return OpportunityStatusCodeToNameHelper.GetName(StatusCode); }
        }
    }
}
