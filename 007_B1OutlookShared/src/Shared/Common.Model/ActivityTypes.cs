using System;

namespace Common.Model
{
    /// <summary>
    /// The kinds of activity (OCLG.Action: C, M, T, E, P, N), as flags so a request can ask for several.
    /// </summary>
    [Flags]
    public enum ActivityTypes
    {
        None = 0,
        Call = 1,
        Phonecall = Call,
        Meeting = 2,
        Task = 4,
        Email = 8,
        Campaign = 16,
        Personal = Campaign,
        Note = 32,
        Other = Note,
        AddressBook = 64
    }
}
