// Stand-in for SAP's DI API (SAPbobsCOM), in memory: Add, GetByKey and Update of a business object
// against the company's store. Add and Update keep a copy; GetByKey hands out a copy.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace SAPbobsCOM
{
    internal class ObjectCore
    {
        private readonly Company _company;
        private readonly string _table;
        private string _loadedKey;

        internal Record Record = new Record();

        // Called before a save, under the store's lock: numbers new lines and the like.
        internal Action<CompanyStore, Record> BeforeSave;

        internal ObjectCore(Company company, string table)
        {
            _company = company;
            _table = table;
        }

        internal bool GetByKey(string key)
        {
            var store = _company.Store;
            lock (store.Lock)
            {
                Record stored;
                if (key != null && store.Table(_table).TryGetValue(key, out stored))
                {
                    Record = stored.Clone();
                    _loadedKey = key;
                    _company.SetError(0, string.Empty);
                    return true;
                }
            }

            Record = new Record();
            _loadedKey = null;
            _company.SetError(Company.NotFound, _table + " '" + key + "': no matching record found");
            return false;
        }

        internal bool GetByKey(int key)
        {
            return GetByKey(key.ToString(CultureInfo.InvariantCulture));
        }

        // Adds with a key the caller gave (a card code, a table name).
        internal int Add(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                return _company.SetError(Company.InvalidValue, _table + ": the key is missing");
            }

            var store = _company.Store;
            lock (store.Lock)
            {
                var table = store.Table(_table);
                if (table.ContainsKey(key))
                {
                    return _company.SetError(Company.AlreadyExists, _table + " '" + key + "' already exists");
                }

                Save(store, key);
            }

            _company.NewObjectKey = key;
            return _company.SetError(0, string.Empty);
        }

        // Adds with the next number of the object's own counter, past the highest key of the company's table
        // (its key column), written into the named value.
        internal int AddNumbered(string keyName, string companyTable, string companyKey)
        {
            string key;
            var store = _company.Store;
            lock (store.Lock)
            {
                var number = store.NextNumber(_table, () => _company.HighestKey(companyTable, companyKey));
                Record.Values[keyName] = number;
                key = number.ToString(CultureInfo.InvariantCulture);
                Save(store, key);
            }

            _company.NewObjectKey = key;
            return _company.SetError(0, string.Empty);
        }

        internal int Update()
        {
            if (_loadedKey == null)
            {
                return _company.SetError(Company.NotFound, _table + ": no record was read (GetByKey) to update");
            }

            var store = _company.Store;
            lock (store.Lock)
            {
                if (!store.Table(_table).ContainsKey(_loadedKey))
                {
                    return _company.SetError(Company.NotFound, _table + " '" + _loadedKey + "': no matching record found");
                }

                Save(store, _loadedKey);
            }

            return _company.SetError(0, string.Empty);
        }

        private void Save(CompanyStore store, string key)
        {
            foreach (var lines in Record.Lines.Values)
            {
                lines.RemoveAll(line => line.IsEmpty);
            }

            if (BeforeSave != null)
            {
                BeforeSave(store, Record);
            }

            store.Table(_table)[key] = Record.Clone();
            _loadedKey = key;
        }

        // Gives each new line of the named collection the next line number (from the first given).
        internal static void NumberLines(List<Record> lines, string numberName, int first)
        {
            var next = first;
            foreach (var line in lines)
            {
                if (line.Values.ContainsKey(numberName))
                {
                    next = Math.Max(next, (int)line.Values[numberName] + 1);
                }
            }

            foreach (var line in lines)
            {
                if (!line.Values.ContainsKey(numberName))
                {
                    line.Values[numberName] = next;
                    next++;
                }
            }
        }
    }
}
