// Stand-in for SAP's DI API (SAPbobsCOM), in memory: attachment entries, keyed by the company's next
// attachment entry (past those of ATC1), with their file lines.
using System;

namespace SAPbobsCOM
{
    public class Attachments2
    {
        private readonly ObjectCore _core;

        internal Attachments2(Company company)
        {
            _core = new ObjectCore(company, "Attachments2");
            Lines = new Attachments2_Lines(() => _core.Record);
        }

        public Attachments2_Lines Lines { get; }

        public bool GetByKey(int absoluteEntry) => _core.GetByKey(absoluteEntry);
        public int Add() => _core.AddNumbered("AbsoluteEntry", "ATC1", "AbsEntry");
        public int Update() => _core.Update();
    }

    public class Attachments2_Lines
    {
        private readonly LineSet _lines;

        internal Attachments2_Lines(Func<Record> owner)
        {
            _lines = new LineSet(owner, "Lines");
        }

        private Record Line => _lines.Current;

        public int Count => _lines.Count;
        public void SetCurrentLine(int lineNum) => _lines.SetCurrentLine(lineNum);
        public void Add() => _lines.Add();

        public string FileName { get => Line.GetString(); set => Line.Set(value); }
        public string FileExtension { get => Line.GetString(); set => Line.Set(value); }
        public string SourcePath { get => Line.GetString(); set => Line.Set(value); }
        public BoYesNoEnum Override { get => Line.Get<BoYesNoEnum>(); set => Line.Set(value); }
    }
}
