// Stand-in for SAP's DI API (SAPbobsCOM), in memory: user-defined tables and fields. The company remembers
// what was added, so adding the same table, or the same field of a table, again fails as a duplicate.
namespace SAPbobsCOM
{
    public class UserTablesMD
    {
        private readonly ObjectCore _core;

        internal UserTablesMD(Company company)
        {
            _core = new ObjectCore(company, "UserTablesMD");
        }

        private Record Data => _core.Record;

        public string TableName { get => Data.GetString(); set => Data.Set(value); }
        public string TableDescription { get => Data.GetString(); set => Data.Set(value); }
        public BoUTBTableType TableType { get => Data.Get<BoUTBTableType>(); set => Data.Set(value); }

        /// <summary>
        /// Only records the name in the company's store; the DI API also creates the table, with an
        /// @ prefix, in the company database.
        /// </summary>
        public int Add() => _core.Add(TableName);
    }

    public interface IUserFieldsMD
    {
        BoFieldTypes Type { get; set; }
        BoFldSubTypes SubType { get; set; }
    }

    public class UserFieldsMD : IUserFieldsMD
    {
        private readonly Company _company;
        private readonly ObjectCore _core;

        internal UserFieldsMD(Company company)
        {
            _company = company;
            _core = new ObjectCore(company, "UserFieldsMD");
        }

        private Record Data => _core.Record;

        public string TableName { get => Data.GetString(); set => Data.Set(value); }
        public string Name { get => Data.GetString(); set => Data.Set(value); }
        public string Description { get => Data.GetString(); set => Data.Set(value); }
        public BoFieldTypes Type { get => Data.Get<BoFieldTypes>(); set => Data.Set(value); }
        public BoFldSubTypes SubType { get => Data.Get<BoFldSubTypes>(); set => Data.Set(value); }
        public int Size { get => Data.Get<int>(); set => Data.Set(value); }
        public int EditSize { get => Data.Get<int>(); set => Data.Set(value); }
        public string DefaultValue { get => Data.GetString(); set => Data.Set(value); }
        public BoYesNoEnum Mandatory { get => Data.Get<BoYesNoEnum>(); set => Data.Set(value); }
        public string LinkedTable { get => Data.GetString(); set => Data.Set(value); }

        public int Add()
        {
            if (string.IsNullOrWhiteSpace(TableName) || string.IsNullOrWhiteSpace(Name))
            {
                return _company.SetError(Company.InvalidValue, "UserFieldsMD: the table name or the field name is missing");
            }

            // Adds no column and does not check that the table exists, unlike the DI API.
            return _core.Add(TableName + "." + Name);
        }
    }
}
