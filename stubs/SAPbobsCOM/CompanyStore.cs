// Stand-in for SAP's DI API (SAPbobsCOM), in memory: what one company holds for the life of the process,
// keyed by server and company database. A transaction takes a copy that a rollback puts back.
using System;
using System.Collections.Generic;

namespace SAPbobsCOM
{
    internal class CompanyStore
    {
        private static readonly Dictionary<string, CompanyStore> Stores = new Dictionary<string, CompanyStore>();

        private Dictionary<string, Dictionary<string, Record>> _tables = new Dictionary<string, Dictionary<string, Record>>();
        private Dictionary<string, int> _counters = new Dictionary<string, int>();

        internal readonly object Lock = new object();

        internal static CompanyStore For(string server, string companyDb)
        {
            var key = server.ToUpperInvariant() + "|" + companyDb;
            lock (Stores)
            {
                CompanyStore store;
                if (!Stores.TryGetValue(key, out store))
                {
                    store = new CompanyStore();
                    Stores[key] = store;
                }

                return store;
            }
        }

        internal Dictionary<string, Record> Table(string name)
        {
            Dictionary<string, Record> table;
            if (!_tables.TryGetValue(name, out table))
            {
                table = new Dictionary<string, Record>();
                _tables[name] = table;
            }

            return table;
        }

        // The counter's next number; a counter's first number follows the highest the company database holds.
        internal int NextNumber(string counter, Func<int> highestHeld)
        {
            int last;
            if (!_counters.TryGetValue(counter, out last))
            {
                last = highestHeld();
            }

            _counters[counter] = last + 1;
            return last + 1;
        }

        internal CompanyStore Copy()
        {
            var copy = new CompanyStore();
            foreach (var table in _tables)
            {
                var records = copy.Table(table.Key);
                foreach (var record in table.Value)
                {
                    records[record.Key] = record.Value.Clone();
                }
            }

            copy._counters = new Dictionary<string, int>(_counters);
            return copy;
        }

        internal void PutBack(CompanyStore copy)
        {
            _tables = copy._tables;
            _counters = copy._counters;
        }
    }
}
