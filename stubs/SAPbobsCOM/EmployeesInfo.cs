// Stand-in for SAP's DI API (SAPbobsCOM), in memory: employees with their absence lines. The project's
// code never adds an employee, so GetByKey finds none and Update fails with the reason.
using System;

namespace SAPbobsCOM
{
    public class EmployeesInfo
    {
        private readonly ObjectCore _core;

        internal EmployeesInfo(Company company)
        {
            _core = new ObjectCore(company, "EmployeesInfo");
            _core.BeforeSave = (store, record) => ObjectCore.NumberLines(record.LinesOf("AbsenceInfo"), "LineNum", 1);
            AbsenceInfo = new EmployeeAbsenceInfo(() => _core.Record);
        }

        public EmployeeAbsenceInfo AbsenceInfo { get; }

        public bool GetByKey(int employeeId) => _core.GetByKey(employeeId);
        public int Update() => _core.Update();
    }

    // Saved absence lines are numbered from 1: the callers take a line number of 0 for a blank line.
    public class EmployeeAbsenceInfo
    {
        private readonly LineSet _lines;

        internal EmployeeAbsenceInfo(Func<Record> owner)
        {
            _lines = new LineSet(owner, "AbsenceInfo");
            UserFields = new UserFields(() => _lines.Current);
        }

        private Record Line => _lines.Current;

        public int Count => _lines.Count;
        public void SetCurrentLine(int lineNum) => _lines.SetCurrentLine(lineNum);
        public void Add() => _lines.Add();

        public int LineNum => Line.Get<int>();
        public int EmployeeID { get => Line.Get<int>(); set => Line.Set(value); }
        public DateTime FromDate { get => Line.Get<DateTime>(); set => Line.Set(value); }
        public DateTime ToDate { get => Line.Get<DateTime>(); set => Line.Set(value); }
        public int ConfirmerNumber { get => Line.Get<int>(); set => Line.Set(value); }
        public string Reason { get => Line.GetString(); set => Line.Set(value); }

        public UserFields UserFields { get; }
    }
}
