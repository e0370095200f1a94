// Stand-in for SAP's DI API (SAPbobsCOM), in memory: employees with their absence lines. The project's
// code never adds an employee: GetByKey takes an employee of the company database (OHEM, through the
// Sap.Data.Hana stand-in) into memory the first time, as the DI API reads its company's employees.
using System;
using System.Globalization;

namespace SAPbobsCOM
{
    public class EmployeesInfo
    {
        private readonly ObjectCore _core;
        private readonly Company _company;

        internal EmployeesInfo(Company company)
        {
            _company = company;
            _core = new ObjectCore(company, "EmployeesInfo");
            _core.BeforeSave = (store, record) => ObjectCore.NumberLines(record.LinesOf("AbsenceInfo"), "LineNum", 1);
            AbsenceInfo = new EmployeeAbsenceInfo(() => _core.Record);
        }

        public EmployeeAbsenceInfo AbsenceInfo { get; }

        public bool GetByKey(int employeeId) => _core.GetByKey(employeeId) || (IsCompanyEmployee(employeeId) && TakeIn(employeeId));

        private bool IsCompanyEmployee(int employeeId)
        {
            return Convert.ToInt32(_company.ReadValue("SELECT COUNT(*) FROM \"OHEM\" WHERE \"empID\" = ?", employeeId)) > 0;
        }

        private bool TakeIn(int employeeId)
        {
            var store = _company.Store;
            lock (store.Lock)
            {
                store.Table("EmployeesInfo")[employeeId.ToString(CultureInfo.InvariantCulture)] = new Record();
            }

            return _core.GetByKey(employeeId);
        }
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
