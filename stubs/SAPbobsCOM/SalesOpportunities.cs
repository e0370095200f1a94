// Stand-in for SAP's DI API (SAPbobsCOM), in memory: sales opportunities, keyed by the company's next
// opportunity number (past those of OOPR), with their stage lines and interests.
using System;

namespace SAPbobsCOM
{
    public class SalesOpportunities
    {
        private readonly ObjectCore _core;

        internal SalesOpportunities(Company company)
        {
            _core = new ObjectCore(company, "SalesOpportunities");
            Lines = new SalesOpportunitiesLines(() => _core.Record);
            Interests = new SalesOpportunitiesInterests(() => _core.Record);
            UserFields = new UserFields(() => _core.Record);
        }

        private Record Data => _core.Record;

        public string CardCode { get => Data.GetString(); set => Data.Set(value); }
        public int ContactPerson { get => Data.Get<int>(); set => Data.Set(value); }
        public int DataOwnershipfield { get => Data.Get<int>(); set => Data.Set(value); }
        public int SalesPerson { get => Data.Get<int>(); set => Data.Set(value); }
        public string OpportunityName { get => Data.GetString(); set => Data.Set(value); }
        public int Source { get => Data.Get<int>(); set => Data.Set(value); }
        public DateTime StartDate { get => Data.Get<DateTime>(); set => Data.Set(value); }
        public string Remarks { get => Data.GetString(); set => Data.Set(value); }
        public DateTime PredictedClosingDate { get => Data.Get<DateTime>(); set => Data.Set(value); }
        public int Industry { get => Data.Get<int>(); set => Data.Set(value); }
        public BoSoOsStatus Status { get => Data.Get<BoSoOsStatus>(); set => Data.Set(value); }

        public SalesOpportunitiesLines Lines { get; }
        public SalesOpportunitiesInterests Interests { get; }
        public UserFields UserFields { get; }

        public bool GetByKey(int sequentialNo) => _core.GetByKey(sequentialNo);
        /// <summary>
        /// Add stores the values as set without checking them, so an empty or unknown card code
        /// still saves; the DI API rejects an opportunity whose card code is not a business
        /// partner.
        /// </summary>
        public int Add() => _core.AddNumbered("SequentialNo", "OOPR", "OpprId");
        public int Update() => _core.Update();
    }

    public class SalesOpportunitiesLines
    {
        private readonly LineSet _lines;

        internal SalesOpportunitiesLines(Func<Record> owner)
        {
            _lines = new LineSet(owner, "Lines");
        }

        private Record Line => _lines.Current;

        public int Count => _lines.Count;
        public void SetCurrentLine(int lineNum) => _lines.SetCurrentLine(lineNum);
        public void Add() => _lines.Add();

        public BoSoStatus Status => Line.Get<BoSoStatus>();
        public int DataOwnershipfield { get => Line.Get<int>(); set => Line.Set(value); }
        public string Remarks { get => Line.GetString(); set => Line.Set(value); }
        public int SalesPerson { get => Line.Get<int>(); set => Line.Set(value); }
        public int StageKey { get => Line.Get<int>(); set => Line.Set(value); }
        public DateTime StartDate { get => Line.Get<DateTime>(); set => Line.Set(value); }
        public DateTime ClosingDate { get => Line.Get<DateTime>(); set => Line.Set(value); }
        public BoAPARDocumentTypes DocumentType { get => Line.Get<BoAPARDocumentTypes>(); set => Line.Set(value); }
        public int DocumentNumber { get => Line.Get<int>(); set => Line.Set(value); }
        public double MaxLocalTotal { get => Line.Get<double>(); set => Line.Set(value); }
        public double PercentageRate { get => Line.Get<double>(); set => Line.Set(value); }
    }

    public class SalesOpportunitiesInterests
    {
        private readonly LineSet _lines;

        internal SalesOpportunitiesInterests(Func<Record> owner)
        {
            _lines = new LineSet(owner, "Interests");
        }

        public int Count => _lines.Count;
        public void SetCurrentLine(int lineNum) => _lines.SetCurrentLine(lineNum);
        public void Add() => _lines.Add();

        public int InterestId { get => _lines.Current.Get<int>(); set => _lines.Current.Set(value); }
        public BoYesNoEnum PrimaryInterest { get => _lines.Current.Get<BoYesNoEnum>(); set => _lines.Current.Set(value); }
    }
}
