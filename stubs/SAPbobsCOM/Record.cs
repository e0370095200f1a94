// Stand-in for SAP's DI API (SAPbobsCOM), in memory: the values of one business object or of one line,
// with its user fields and its line collections.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace SAPbobsCOM
{
    internal class Record
    {
        internal readonly Dictionary<string, object> Values = new Dictionary<string, object>();
        internal readonly Dictionary<string, object> UserValues = new Dictionary<string, object>();
        internal readonly Dictionary<string, List<Record>> Lines = new Dictionary<string, List<Record>>();

        internal bool IsEmpty
        {
            get { return Values.Count == 0 && UserValues.Count == 0; }
        }

        internal T Get<T>([CallerMemberName] string name = null)
        {
            object value;
            return Values.TryGetValue(name, out value) && value != null ? (T)value : default(T);
        }

        internal string GetString([CallerMemberName] string name = null)
        {
            return Get<string>(name) ?? string.Empty;
        }

        internal void Set(object value, [CallerMemberName] string name = null)
        {
            Values[name] = value;
        }

        internal List<Record> LinesOf(string name)
        {
            List<Record> lines;
            if (!Lines.TryGetValue(name, out lines))
            {
                lines = new List<Record>();
                Lines[name] = lines;
            }

            return lines;
        }

        internal Record Clone()
        {
            var copy = new Record();
            foreach (var pair in Values)
            {
                copy.Values[pair.Key] = pair.Value;
            }

            foreach (var pair in UserValues)
            {
                copy.UserValues[pair.Key] = pair.Value;
            }

            foreach (var pair in Lines)
            {
                var lines = new List<Record>();
                foreach (var line in pair.Value)
                {
                    lines.Add(line.Clone());
                }

                copy.Lines[pair.Key] = lines;
            }

            return copy;
        }
    }
}
