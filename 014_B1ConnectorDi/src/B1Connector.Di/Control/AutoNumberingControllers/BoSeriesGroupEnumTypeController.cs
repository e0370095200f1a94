/*
 * Converts an SAP Business One series group enum value to its group number as a string, for
 * example sg_Group3 to "3" and sg_Group10 to "10". It keeps no state and needs no setup before a
 * call.
 */
using System;
using SAPbobsCOM;

namespace B1Connector.Di.Control.AutoNumberingControllers
{
    public static class BoSeriesGroupEnumTypeController
    {
        public static string GetStringValueFromType(BoSeriesGroupEnum boSeriesGroupEnum)
        {
            switch (boSeriesGroupEnum)
            {
                case BoSeriesGroupEnum.sg_Group1:
                    return "1";
                case BoSeriesGroupEnum.sg_Group2:
                    return "2";
                case BoSeriesGroupEnum.sg_Group3:
                    return "3";
                case BoSeriesGroupEnum.sg_Group4:
                    return "4";
                case BoSeriesGroupEnum.sg_Group5:
                    return "5";
                case BoSeriesGroupEnum.sg_Group6:
                    return "6";
                case BoSeriesGroupEnum.sg_Group7:
                    return "7";
                case BoSeriesGroupEnum.sg_Group8:
                    return "8";
                case BoSeriesGroupEnum.sg_Group9:
                    return "9";
                case BoSeriesGroupEnum.sg_Group10:
                    return "10";
                // Any value outside sg_Group1 to sg_Group10 throws, so callers never receive a
                // group string for an unlisted value.
                default:
                    throw new ArgumentOutOfRangeException("boSeriesGroupEnum");
            }
        }
    }
}
