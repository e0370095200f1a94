/*
 * Turns a document type into a one-letter business partner code: Customer gives "C" and Vendor
 * gives "S". Every other type throws ArgumentOutOfRangeException.
 */
using System;
using Common.Interfaces.Model;
using Common.Model;

namespace ServerComponent.Worker.DiApi.Control.AutoNumberingControllers
{
    public static class BusinessPartnerNumberingSeriesTypeController
    {
        public static string GetStringValueFromType(DocumentType type)
        {
            switch (type)
            {
                case DocumentType.Customer:
                    return "C";
                case DocumentType.Vendor:
                    return "S";
            }

            throw new ArgumentOutOfRangeException("type");
        }
    }
}
