// Stand-in for SAP's DI API (SAPbobsCOM), in memory: business partners, keyed by their card code, with
// their contact employees (each saved contact gets the company's next internal code, past those of OCPR) and addresses.
using System;

namespace SAPbobsCOM
{
    public class BusinessPartners
    {
        private readonly Company _company;
        private readonly ObjectCore _core;

        internal BusinessPartners(Company company)
        {
            _company = company;
            _core = new ObjectCore(company, "BusinessPartners");
            _core.BeforeSave = NumberContacts;
            ContactEmployees = new ContactEmployees(() => _core.Record);
            Addresses = new BusinessPartnerAddresses(() => _core.Record);
            Properties = new BusinessPartnerProperties(() => _core.Record);
            UserFields = new UserFields(() => _core.Record);
        }

        private Record Data => _core.Record;

        public string CardCode { get => Data.GetString(); set => Data.Set(value); }
        public string CardName { get => Data.GetString(); set => Data.Set(value); }
        public BoCardTypes CardType { get => Data.Get<BoCardTypes>(); set => Data.Set(value); }
        public int Series { get => Data.Get<int>(); set => Data.Set(value); }
        public int GroupCode { get => Data.Get<int>(); set => Data.Set(value); }
        public string Phone1 { get => Data.GetString(); set => Data.Set(value); }
        public string Phone2 { get => Data.GetString(); set => Data.Set(value); }
        public string Fax { get => Data.GetString(); set => Data.Set(value); }
        public string Cellular { get => Data.GetString(); set => Data.Set(value); }
        public string Website { get => Data.GetString(); set => Data.Set(value); }
        public string EmailAddress { get => Data.GetString(); set => Data.Set(value); }
        public string Currency { get => Data.GetString(); set => Data.Set(value); }
        public string FederalTaxID { get => Data.GetString(); set => Data.Set(value); }
        public int SalesPersonCode { get => Data.Get<int>(); set => Data.Set(value); }
        public string FreeText { get => Data.GetString(); set => Data.Set(value); }
        public string ContactPerson { get => Data.GetString(); set => Data.Set(value); }
        public int AttachmentEntry { get => Data.Get<int>(); set => Data.Set(value); }

        public ContactEmployees ContactEmployees { get; }
        public BusinessPartnerAddresses Addresses { get; }
        public BusinessPartnerProperties Properties { get; }
        public UserFields UserFields { get; }

        public bool GetByKey(string cardCode) => _core.GetByKey(cardCode);

        public int Add()
        {
            // A partner with no card code always fails here, even when Series is set, whereas the
            // DI API takes the card code from the numbering series given in Series.
            if (string.IsNullOrWhiteSpace(CardCode))
            {
                return _company.SetError(Company.InvalidValue,
                    "BusinessPartners: the card code is missing (the stand-in holds no numbering series)");
            }

            return _core.Add(CardCode);
        }

        public int Update() => _core.Update();

        private void NumberContacts(CompanyStore store, Record record)
        {
            foreach (var contact in record.LinesOf("ContactEmployees"))
            {
                if (!contact.Values.ContainsKey("InternalCode"))
                {
                    contact.Values["InternalCode"] = store.NextNumber("ContactEmployees", () => _company.HighestKey("OCPR", "CntctCode"));
                }
            }
        }
    }

    public class ContactEmployees
    {
        private readonly LineSet _lines;

        internal ContactEmployees(Func<Record> owner)
        {
            _lines = new LineSet(owner, "ContactEmployees");
            UserFields = new UserFields(() => _lines.Current);
        }

        private Record Line => _lines.Current;

        public int Count => _lines.Count;
        public void SetCurrentLine(int lineNum) => _lines.SetCurrentLine(lineNum);
        public void Add() => _lines.Add();
        public void Delete() => _lines.Delete();

        public int InternalCode => Line.Get<int>();
        public string Name { get => Line.GetString(); set => Line.Set(value); }
        public string FirstName { get => Line.GetString(); set => Line.Set(value); }
        public string MiddleName { get => Line.GetString(); set => Line.Set(value); }
        public string LastName { get => Line.GetString(); set => Line.Set(value); }
        public string Title { get => Line.GetString(); set => Line.Set(value); }
        public string Position { get => Line.GetString(); set => Line.Set(value); }
        public BoGenderTypes Gender { get => Line.Get<BoGenderTypes>(); set => Line.Set(value); }
        public string Phone1 { get => Line.GetString(); set => Line.Set(value); }
        public string Phone2 { get => Line.GetString(); set => Line.Set(value); }
        public string MobilePhone { get => Line.GetString(); set => Line.Set(value); }
        public string Fax { get => Line.GetString(); set => Line.Set(value); }
        public string E_Mail { get => Line.GetString(); set => Line.Set(value); }
        public string Address { get => Line.GetString(); set => Line.Set(value); }

        public UserFields UserFields { get; }
    }

    public class BusinessPartnerAddresses
    {
        private readonly LineSet _lines;

        internal BusinessPartnerAddresses(Func<Record> owner)
        {
            _lines = new LineSet(owner, "Addresses");
        }

        private Record Line => _lines.Current;

        public int Count => _lines.Count;
        public void SetCurrentLine(int lineNum) => _lines.SetCurrentLine(lineNum);
        public void Add() => _lines.Add();

        public string AddressName { get => Line.GetString(); set => Line.Set(value); }
        public BoAddressType AddressType { get => Line.Get<BoAddressType>(); set => Line.Set(value); }
        public string Street { get => Line.GetString(); set => Line.Set(value); }
        public string ZipCode { get => Line.GetString(); set => Line.Set(value); }
        public string City { get => Line.GetString(); set => Line.Set(value); }
        public string Country { get => Line.GetString(); set => Line.Set(value); }
        public string State { get => Line.GetString(); set => Line.Set(value); }
    }

    // The numbered yes/no properties of a business partner.
    public class BusinessPartnerProperties
    {
        private readonly Func<Record> _owner;

        internal BusinessPartnerProperties(Func<Record> owner)
        {
            _owner = owner;
        }

        public BoYesNoEnum this[int index]
        {
            get => _owner().Get<BoYesNoEnum>("Properties" + index);
            set => _owner().Set(value, "Properties" + index);
        }
    }
}
