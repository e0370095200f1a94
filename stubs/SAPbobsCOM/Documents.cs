// Stand-in for SAP's DI API (SAPbobsCOM), in memory: marketing documents (quotations, orders, invoices,
// ...), kept per object type and keyed by the next document entry of that type (past those of the type's
// table in the company database); lines are numbered from 0 when saved.
using System;
using System.Collections.Generic;

namespace SAPbobsCOM
{
    public class Documents
    {
        // SAP's object type numbers of the documents, as the project's ObjectType enum gives them, and their
        // tables, as the project's ObjectTypeToTableHelper names them.
        private static readonly Dictionary<int, string> DocumentTables = new Dictionary<int, string>
        {
            { 13, "OINV" }, { 14, "ORIN" }, { 15, "ODLN" }, { 16, "ORDN" }, { 17, "ORDR" }, { 18, "OPCH" }, { 19, "ORPC" },
            { 20, "OPDN" }, { 21, "ORPD" }, { 22, "OPOR" }, { 23, "OQUT" }, { 203, "ODPI" }, { 204, "ODPO" },
            { 540000006, "OPQT" }, { 1470000113, "OPRQ" }
        };

        private readonly ObjectCore _core;
        private readonly string _companyTable;

        internal Documents(Company company, int objectType)
        {
            _core = new ObjectCore(company, "Documents" + objectType);
            _companyTable = DocumentTables[objectType];
            _core.BeforeSave = (store, record) => ObjectCore.NumberLines(record.LinesOf("Lines"), "LineNum", 0);
            Lines = new Document_Lines(() => _core.Record);
            AddressExtension = new AddressExtension(() => _core.Record);
            UserFields = new UserFields(() => _core.Record);
        }

        /// <summary>
        /// Only the fifteen object types listed in DocumentTables give a Documents object in this
        /// stub, unlike SAP's DI API, which also serves drafts and other document types through
        /// this class.
        /// </summary>
        internal static bool IsDocumentType(int objectType) => DocumentTables.ContainsKey(objectType);

        private Record Data => _core.Record;

        public string CardCode { get => Data.GetString(); set => Data.Set(value); }
        public string CardName { get => Data.GetString(); set => Data.Set(value); }
        public int Series { get => Data.Get<int>(); set => Data.Set(value); }
        public DateTime DocDate { get => Data.Get<DateTime>(); set => Data.Set(value); }
        public DateTime DocDueDate { get => Data.Get<DateTime>(); set => Data.Set(value); }
        public DateTime TaxDate { get => Data.Get<DateTime>(); set => Data.Set(value); }
        public int ContactPersonCode { get => Data.Get<int>(); set => Data.Set(value); }
        public int SalesPersonCode { get => Data.Get<int>(); set => Data.Set(value); }
        public int DocumentsOwner { get => Data.Get<int>(); set => Data.Set(value); }
        public string Comments { get => Data.GetString(); set => Data.Set(value); }
        public string NumAtCard { get => Data.GetString(); set => Data.Set(value); }
        public double DiscountPercent { get => Data.Get<double>(); set => Data.Set(value); }
        public string Project { get => Data.GetString(); set => Data.Set(value); }
        public int PaymentGroupCode { get => Data.Get<int>(); set => Data.Set(value); }
        public string ShipToCode { get => Data.GetString(); set => Data.Set(value); }
        public string PayToCode { get => Data.GetString(); set => Data.Set(value); }

        public Document_Lines Lines { get; }
        public AddressExtension AddressExtension { get; }
        public UserFields UserFields { get; }

        public bool GetByKey(int docEntry) => _core.GetByKey(docEntry);
        public int Add() => _core.AddNumbered("DocEntry", _companyTable, "DocEntry");
        public int Update() => _core.Update();
    }

    public class Document_Lines
    {
        private readonly LineSet _lines;

        internal Document_Lines(Func<Record> owner)
        {
            _lines = new LineSet(owner, "Lines");
            UserFields = new UserFields(() => _lines.Current);
        }

        private Record Line => _lines.Current;

        public int Count => _lines.Count;
        public void SetCurrentLine(int lineNum) => _lines.SetCurrentLine(lineNum);
        public void Add() => _lines.Add();
        public void Delete() => _lines.Delete();

        public int LineNum => Line.Get<int>();
        public string ItemCode { get => Line.GetString(); set => Line.Set(value); }
        public string ItemDescription { get => Line.GetString(); set => Line.Set(value); }
        public double Quantity { get => Line.Get<double>(); set => Line.Set(value); }
        public string WarehouseCode { get => Line.GetString(); set => Line.Set(value); }
        public string AccountCode { get => Line.GetString(); set => Line.Set(value); }
        public string VatGroup { get => Line.GetString(); set => Line.Set(value); }
        public string TaxCode { get => Line.GetString(); set => Line.Set(value); }
        public double DiscountPercent { get => Line.Get<double>(); set => Line.Set(value); }
        public double UnitPrice { get => Line.Get<double>(); set => Line.Set(value); }
        public string Currency { get => Line.GetString(); set => Line.Set(value); }
        public string ProjectCode { get => Line.GetString(); set => Line.Set(value); }
        public DateTime ShipDate { get => Line.Get<DateTime>(); set => Line.Set(value); }

        public UserFields UserFields { get; }
    }

    // The ship-to and bill-to address of a document, kept with the document.
    public class AddressExtension
    {
        private readonly Func<Record> _owner;

        internal AddressExtension(Func<Record> owner)
        {
            _owner = owner;
        }

        private Record Data => _owner();

        public string ShipToStreet { get => Data.GetString(); set => Data.Set(value); }
        public string ShipToCity { get => Data.GetString(); set => Data.Set(value); }
        public string ShipToZipCode { get => Data.GetString(); set => Data.Set(value); }
        public string ShipToState { get => Data.GetString(); set => Data.Set(value); }
        public string ShipToCountry { get => Data.GetString(); set => Data.Set(value); }
        public string BillToStreet { get => Data.GetString(); set => Data.Set(value); }
        public string BillToCity { get => Data.GetString(); set => Data.Set(value); }
        public string BillToZipCode { get => Data.GetString(); set => Data.Set(value); }
        public string BillToState { get => Data.GetString(); set => Data.Set(value); }
        public string BillToCountry { get => Data.GetString(); set => Data.Set(value); }
    }
}
