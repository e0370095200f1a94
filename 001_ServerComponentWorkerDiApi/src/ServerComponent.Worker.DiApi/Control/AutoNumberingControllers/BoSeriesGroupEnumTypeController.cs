/*
 * Maps each of ten document series groups to a fixed numeric string, from "1" for quotations up to
 * "10" for return requests, through one static switch. Any enum value not listed falls out of the
 * switch and raises ArgumentOutOfRangeException, so a caller only ever gets a string back for
 * these ten groups.
 */
using System;
using SAPbobsCOM;

namespace ServerComponent.Worker.DiApi.Control.AutoNumberingControllers
{
    public static class BoSeriesGroupEnumTypeController
    {
        public static string GetStringValueFromType(BoSeriesGroupEnum boSeriesGroupEnum)
        {
            switch (boSeriesGroupEnum)
            {
                case BoSeriesGroupEnum.sgrp_Quotation:
                    return "1";
                case BoSeriesGroupEnum.sgrp_Order:
                    return "2";
                case BoSeriesGroupEnum.sgrp_Invoice:
                    return "3";
                case BoSeriesGroupEnum.sgrp_Delivery:
                    return "4";
                case BoSeriesGroupEnum.sgrp_PurchaseOrder:
                    return "5";
                case BoSeriesGroupEnum.sgrp_GoodsReceipt:
                    return "6";
                case BoSeriesGroupEnum.sgrp_PurchaseInvoices:
                    return "7";
                case BoSeriesGroupEnum.sgrp_CreditMemo:
                    return "8";
                case BoSeriesGroupEnum.sgrp_CreditNotes:
                    return "9";
                case BoSeriesGroupEnum.sgrp_ReturnRequest:
                    return "10";
            }

            // Reached for every value without a case above. The parameter name is passed as a
            // literal string.
            throw new ArgumentOutOfRangeException("boSeriesGroupEnum");
        }
    }
}
