/*
 * Maps a business partner document type to the one-letter code of its numbering series: Customer
 * gives "C", Supplier gives "S", and any other type throws ArgumentOutOfRangeException.
 */
using System;
using B1Outlook.Shared.Model.Shared;

namespace B1Connector.Di.Control.AutoNumberingControllers
{
    public static class BusinessPartnerNumberingSeriesTypeController
    {
        public static string GetStringValueFromType(DocumentType type)
        {
            switch (type)
            {
                case DocumentType.Customer:
                    return "C";
                case DocumentType.Supplier:
                    return "S";
                default:
                    throw new ArgumentOutOfRangeException("type");
            }
        }
    }
}
