// Stand-in for SAP's DI API (SAPbobsCOM), in memory: service calls, keyed by the company's next service
// call number (past those of OSCL), with their linked activities and solutions.
using System;

namespace SAPbobsCOM
{
    public class ServiceCalls
    {
        private readonly ObjectCore _core;

        internal ServiceCalls(Company company)
        {
            _core = new ObjectCore(company, "ServiceCalls");
            Activities = new ServiceCallActivities(() => _core.Record);
            Solutions = new ServiceCallSolutions(() => _core.Record);
            UserFields = new UserFields(() => _core.Record);
        }

        private Record Data => _core.Record;

        public string CustomerCode { get => Data.GetString(); set => Data.Set(value); }
        public int ContactCode { get => Data.Get<int>(); set => Data.Set(value); }
        public BoYesNoEnum BelongsToAQueue { get => Data.Get<BoYesNoEnum>(); set => Data.Set(value); }
        public string Queue { get => Data.GetString(); set => Data.Set(value); }
        public int AssigneeCode { get => Data.Get<int>(); set => Data.Set(value); }
        public int TechnicianCode { get => Data.Get<int>(); set => Data.Set(value); }
        public string Subject { get => Data.GetString(); set => Data.Set(value); }
        public string Description { get => Data.GetString(); set => Data.Set(value); }
        public int Priority { get => Data.Get<int>(); set => Data.Set(value); }
        public int Status { get => Data.Get<int>(); set => Data.Set(value); }
        public int Origin { get => Data.Get<int>(); set => Data.Set(value); }
        public int ProblemType { get => Data.Get<int>(); set => Data.Set(value); }
        public int CallType { get => Data.Get<int>(); set => Data.Set(value); }
        public DateTime StartDate { get => Data.Get<DateTime>(); set => Data.Set(value); }
        public int DocNum { get => Data.Get<int>(); set => Data.Set(value); }
        public int Series { get => Data.Get<int>(); set => Data.Set(value); }

        public ServiceCallActivities Activities { get; }
        public ServiceCallSolutions Solutions { get; }
        public UserFields UserFields { get; }

        public bool GetByKey(int serviceCallId) => _core.GetByKey(serviceCallId);
        /// <summary>
        /// Add stores the values as set, with no check of the customer code and no document number
        /// drawn from Series; the DI API validates the call and assigns DocNum from the numbering
        /// series.
        /// </summary>
        public int Add() => _core.AddNumbered("ServiceCallID", "OSCL", "callID");
        public int Update() => _core.Update();
    }

    public class ServiceCallActivities
    {
        private readonly LineSet _lines;

        internal ServiceCallActivities(Func<Record> owner)
        {
            _lines = new LineSet(owner, "Activities");
        }

        public int Count => _lines.Count;
        public void SetCurrentLine(int lineNum) => _lines.SetCurrentLine(lineNum);
        public void Add() => _lines.Add();
        public void Delete() => _lines.Delete();

        public int ActivityCode { get => _lines.Current.Get<int>(); set => _lines.Current.Set(value); }
    }

    public class ServiceCallSolutions
    {
        private readonly LineSet _lines;

        internal ServiceCallSolutions(Func<Record> owner)
        {
            _lines = new LineSet(owner, "Solutions");
        }

        public int Count => _lines.Count;
        public void SetCurrentLine(int lineNum) => _lines.SetCurrentLine(lineNum);
        public void Add() => _lines.Add();
        public void Delete() => _lines.Delete();

        public int SolutionID { get => _lines.Current.Get<int>(); set => _lines.Current.Set(value); }
    }
}
