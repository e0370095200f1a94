// Stand-in for SAP's DI API (SAPbobsCOM), in memory: the lines of a collection (contact employees,
// document lines, ...) with a current line. A collection is never shown empty: it has one blank line,
// and blank lines are not kept when the object is saved.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace SAPbobsCOM
{
    internal class LineSet
    {
        private readonly Func<Record> _owner;
        private readonly string _name;
        private List<Record> _seen;
        private int _current;

        internal LineSet(Func<Record> owner, string name)
        {
            _owner = owner;
            _name = name;
        }

        private List<Record> Lines
        {
            get
            {
                var lines = _owner().LinesOf(_name);
                if (!ReferenceEquals(lines, _seen))
                {
                    _seen = lines;
                    _current = 0;
                }

                if (lines.Count == 0)
                {
                    lines.Add(new Record());
                }

                return lines;
            }
        }

        internal int Count
        {
            get { return Lines.Count; }
        }

        internal Record Current
        {
            get { return Lines[_current]; }
        }

        internal void SetCurrentLine(int index)
        {
            var lines = Lines;
            if (index < 0 || index >= lines.Count)
            {
                throw new COMException("Line " + index + " does not exist in " + _name, Company.InvalidValue);
            }

            _current = index;
        }

        internal void Add()
        {
            var lines = Lines;
            lines.Add(new Record());
            _current = lines.Count - 1;
        }

        internal void Delete()
        {
            var lines = Lines;
            lines.RemoveAt(_current);
            if (lines.Count == 0)
            {
                lines.Add(new Record());
            }

            _current = Math.Min(_current, lines.Count - 1);
        }
    }
}
