// Stand-in for SAP's DI API (SAPbobsCOM), in memory: fields by name or position, for the user fields
// of an object or line and for the columns of a recordset.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace SAPbobsCOM
{
    public interface IFields
    {
        Field Item(object index);
    }

    public class Fields : IFields
    {
        private readonly Dictionary<string, object> _values;
        private readonly List<string> _names;
        private readonly bool _fixedNames;

        // User fields take any name (the stand-in has no database schema to check them against);
        // a recordset has fixed columns.
        internal Fields(Dictionary<string, object> values, bool fixedNames)
        {
            _values = values;
            _names = new List<string>(values.Keys);
            _fixedNames = fixedNames;
        }

        public Field Item(object index)
        {
            // Positions cover only names already set or asked for here, whereas the DI API's user
            // field positions cover every defined user field.
            if (index is int)
            {
                var position = (int)index;
                if (position < 0 || position >= _names.Count)
                {
                    throw new COMException("No field at position " + position, Company.InvalidValue);
                }

                return new Field(_values, _names[position]);
            }

            var name = Convert.ToString(index, CultureInfo.InvariantCulture);
            if (!_names.Contains(name))
            {
                if (_fixedNames)
                {
                    throw new COMException("No field named '" + name + "'", Company.InvalidValue);
                }

                _names.Add(name);
            }

            return new Field(_values, name);
        }
    }

    public class Field
    {
        private readonly Dictionary<string, object> _values;
        private readonly string _name;

        internal Field(Dictionary<string, object> values, string name)
        {
            _values = values;
            _name = name;
        }

        public object Value
        {
            get
            {
                object value;
                return _values.TryGetValue(_name, out value) ? value : null;
            }
            set { _values[_name] = value; }
        }
    }

    public class UserFields
    {
        private readonly Func<Record> _owner;

        internal UserFields(Func<Record> owner)
        {
            _owner = owner;
        }

        public Fields Fields
        {
            get { return new Fields(_owner().UserValues, false); }
        }
    }
}
