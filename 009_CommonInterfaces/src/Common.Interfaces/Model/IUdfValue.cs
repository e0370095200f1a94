/*
 * Holds one user-defined field's value in typed slots, with one slot for each kind of value. It
 * can copy itself through Clone. Its display text is built with the field's IUdf definition passed
 * in.
 */
using Common.Model;
using System;

namespace Common.Interfaces.Model
{
    public interface IUdfValue
    {
        string Alias { get; set; }

        string Description { get; set; }

        UdfType Type { get; set; }

        DateTime ValueAsDateTime { get; set; }

        int ValueAsInteger { get; set; }

        double ValueAsDouble { get; set; }

        string ValueAsString { get; set; }

        string RelatedTableDisplayValue { get; set; }

        IUdfValue Clone();

        string GetDisplayValue(IUdf relatedUdf);
    }
}
