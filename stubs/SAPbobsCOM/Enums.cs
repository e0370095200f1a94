// Stand-in for SAP's DI API (SAPbobsCOM), in memory: the enumerations and the values the project's code
// names. Where the code implies SAP's number (a cast from its own mirror enum, a number it compares with),
// that number is kept; the other values are numbered plainly.
namespace SAPbobsCOM
{
    public enum BoDataServerTypes
    {
        // The wizard (011) and the project's SapServerTypes give 9 for HANA.
        dst_HANADB = 9
    }

    public enum BoSuppLangs
    {
        ln_English = 0
    }

    public enum BoObjectTypes
    {
        // The project's ObjectType enum gives SAP's object type numbers; documents are asked for by those
        // numbers (see Documents.IsDocumentType).
        oBusinessPartners = 2,
        oSalesOpportunities = 97,
        oServiceCalls = 191,

        // Numbered plainly: nothing in the callers implies a value.
        oUserTables = 1,
        oUserFields = 3,
        oAttachments2 = 5,
        oEmployeesInfo = 6,
        BoBridge = 7
    }

    public enum BoYesNoEnum
    {
        tNO = 0,
        tYES = 1
    }

    public enum BoWfTransOpt
    {
        wf_Commit = 0,
        wf_RollBack = 1
    }

    public enum AuthenticateUserResultsEnum
    {
        aturUsernamePasswordMatch = 0,
        aturCompanyNotConnected = 1,
        aturDBError = 2,
        aturIllegalPermissions = 3,
        aturPasswordExpired = 4,
        aturUserLocked = 5,
        aturWrongpassword = 6
    }

    // The values of the project's TableType, FieldTypes and FieldSubTypes (001, 010), which mirror these.
    public enum BoUTBTableType
    {
        bott_NoObject = 1,
        bott_MasterData = 2,
        bott_MasterDataLines = 3,
        bott_Document = 4,
        bott_DocumentLines = 5
    }

    public enum BoFieldTypes
    {
        db_Alpha = 1,
        db_Memo = 2,
        db_Numeric = 3,
        db_Date = 4,
        db_Float = 5
    }

    public enum BoFldSubTypes
    {
        st_None = 0,
        st_Phone = 35,
        st_Percentage = 37,
        st_Address = 63,
        st_Link = 66,
        st_Image = 73,
        st_Measurement = 77,
        st_Price = 80,
        st_Quantity = 81,
        st_Rate = 82,
        st_Sum = 83,
        st_Time = 84
    }

    // UserPermissionController (001) writes these as numbers ("d") and compares them with "1" to "10".
    public enum BoSeriesGroupEnum
    {
        sgrp_Quotation = 1,
        sgrp_Order = 2,
        sgrp_Invoice = 3,
        sgrp_Delivery = 4,
        sgrp_PurchaseOrder = 5,
        sgrp_GoodsReceipt = 6,
        sgrp_PurchaseInvoices = 7,
        sgrp_CreditMemo = 8,
        sgrp_CreditNotes = 9,
        sgrp_ReturnRequest = 10,

        // The same groups by the names the older DI code (014) uses.
        sg_Group1 = 1,
        sg_Group2 = 2,
        sg_Group3 = 3,
        sg_Group4 = 4,
        sg_Group5 = 5,
        sg_Group6 = 6,
        sg_Group7 = 7,
        sg_Group8 = 8,
        sg_Group9 = 9,
        sg_Group10 = 10
    }

    public enum BoPermission
    {
        boper_None = 0,
        boper_ReadOnly = 1,
        boper_Write = 2,
        boper_Full = 3,
        boper_Cancel = 4,

        // Named by the older DI code (014).
        boper_Read = 5,
        boper_Add = 6,
        boper_Update = 7
    }

    public enum ServiceTypes
    {
        ActivitiesService = 0,
        SeriesService = 1
    }

    public enum CompanyServiceDataInterfaces
    {
        csdiItemPriceParams = 0
    }

    public enum SeriesServiceDataInterfaces
    {
        ssdiDocumentTypeParams = 0
    }

    public enum ActivitiesServiceDataInterfaces
    {
        asdiActivity = 0,
        asdiActivityParams = 1,
        asActivityParams = 2
    }

    public enum BoActivities
    {
        cn_Conversation = 0,
        cn_Meeting = 1,
        cn_Task = 2,
        cn_Other = 3,
        cn_Note = 4,
        cn_Campaign = 5
    }

    public enum BoDurations
    {
        du_Minuts = 0,
        du_Hours = 1,
        du_Days = 2
    }

    public enum RecurrencePatternEnum
    {
        rpt_Daily = 0,
        rpt_Weekly = 1,
        rpt_Monthly = 2,
        rpt_Annually = 3
    }

    public enum RepeatOptionEnum
    {
        rot_EveryWorkingDay = 0
    }

    public enum RecurrenceDayOfWeekEnum
    {
        rdw_Sunday = 0,
        rdw_Monday = 1,
        rdw_Tuesday = 2,
        rdw_Wednesday = 3,
        rdw_Thursday = 4,
        rdw_Friday = 5,
        rdw_Saturday = 6,
        rdw_Day = 7,
        rdw_Weekday = 8,
        rdw_WeekendDay = 9
    }

    public enum RecurrenceSequenceSpecifierEnum
    {
        rsp_First = 0,
        rsp_Second = 1,
        rsp_Third = 2,
        rsp_Fourth = 3,
        rsp_Last = 4
    }

    public enum EndTypeEnum
    {
        et_NoEndDate = 0,
        et_Occurrences = 1,
        et_EndByDate = 2
    }

    // BusinessPartnerController (001) casts the project's Gender (Female 0, Male 1, Undefined 2) to this.
    public enum BoGenderTypes
    {
        gt_Female = 0,
        gt_Male = 1,
        gt_Undefined = 2
    }

    public enum BoCardTypes
    {
        cCustomer = 0,
        cSupplier = 1,
        cLid = 2
    }

    public enum BoAddressType
    {
        bo_ShipTo = 0,
        bo_BillTo = 1
    }

    public enum BoSoOsStatus
    {
        sos_Open = 0,
        sos_Missed = 1,
        sos_Sold = 2
    }

    public enum BoSoStatus
    {
        // A new line is open. The older DI code (014) names the same value sos_Open.
        so_Open = 0,
        sos_Open = so_Open
    }

    public enum BoAPARDocumentTypes
    {
        bodt_Quotation = 0,
        bodt_Order = 1,
        bodt_DeliveryNote = 2,
        bodt_Invoice = 3
    }
}
