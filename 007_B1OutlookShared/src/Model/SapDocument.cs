/*
 * Represents one document with header fields, two addresses, line and UDF lists, and values
 * recomputed from them on every read. The line totals feed the header discount amount, the
 * per-line tax and DocumentTotal. BalanceDue subtracts the paid amount that CurrencySource
 * selects. The editability flags combine DocEntry (zero for a new document), StatusCode, the paid
 * amount and partial payment on lines. The parameterless constructor, which CreateNewObject also
 * uses, fills every list and address; the full constructor stores exactly what it is given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Elderix.Utilities.Serialization;
using Common.Interfaces.Model;
using Common.Mappers;
using Newtonsoft.Json;

namespace Common.Model {
    public partial class SapDocument : ISapDocument {
        public string Database { get; set; }

        /// <summary>
        /// Displays the document number as text; for example, DocNum 42 gives "42".
        /// </summary>
        public string GetPrimaryDisplayedValue() => DocNum.ToString();

        public ObjectType ObjectType { get; set; }

        public ItemOrService ItemOrService { get; set; }

        public int DocEntry { get; set; }

        public int DocNum { get; set; }

        public string CardCode { get; set; }

        public string CardName { get; set; }

        public int ContactPersonCode { get; set; }

        public string ReferenceNumber { get; set; }

        [JsonConverter(typeof(ConcreteTypeConverter<NumberingSeries>))]
        public INumberingSeries NumberingSeries { get; set; }

        public string StatusCode { get; set; }

        public DateTime DocDate { get; set; }

        public DateTime DocDueDate { get; set; }

        public DateTime TaxDate { get; set; }

        public int SalesEmployeeCode { get; set; }

        public int EmployeeOwnerId { get; set; }

        public string Remarks { get; set; }

        public decimal HeaderLevelDiscountPercentage { get; set; }
        /// <summary>
        /// Has no setter and is recomputed on every read from the current lines and
        /// HeaderLevelDiscountPercentage.
        /// </summary>
        public decimal HeaderLevelDiscountAmount => CalculateHeaderLevelDiscountAmount();

        public int PaymentTermsCode { get; set; }

        public string ProjectCode { get; set; }

        public CurrencySource CurrencySource { get; set; }

        public string DocumentCurrency { get; set; }

        public decimal DocumentCurrencyRate { get; set; }

        public string SystemCurrency { get; set; }

        public decimal SystemCurrencyRate { get; set; }

        public string LocalCurrency { get; set; }

        public decimal DocumentTotal => CalculateTotal();

        public decimal TaxSum => CalculateTaxSum();

        public decimal Freight { get; set; }

        public decimal PaidSum => CalculatePaidSum();

        /// <summary>
        /// Paid amounts kept in three currencies. PaidSum picks one of them according to
        /// CurrencySource.
        /// </summary>
        public decimal PaidSumLocal { get; set; }

        public decimal PaidSumBp { get; set; }

        public decimal PaidSumSystem { get; set; }

        [JsonConverter(typeof(ConcreteTypeConverter<DocumentAddress>))]
        public IDocumentAddress ShipToAddress { get; set; }

        [JsonConverter(typeof(ConcreteTypeConverter<DocumentAddress>))]
        public IDocumentAddress BillToAddress { get; set; }

        [JsonConverter(typeof(ConcreteTypeConverter<ISapDocumentLine, SapDocumentLine>))]
        public List<ISapDocumentLine> Lines { get; set; }

        [JsonConverter(typeof(ConcreteTypeConverter<IUdfEx, UdfEx>))]
        public List<IUdfEx> Udfs { get; set; }
        /// <summary>
        /// A document currency of "##" marks the document as multi-currency.
        /// </summary>
        public bool IsMultiCurrency => DocumentCurrency == "##";

        /// <summary>
        /// The plain sum of line totals, taken before the header discount, tax and freight.
        /// </summary>
        public decimal TotalBeforeDiscount => Lines.Sum(line => line.LineTotal);

        /// <summary>
        /// Built from the object type's name, then DocNum when it is nonzero, then CardName in
        /// parentheses when present. For example, a name "Order", DocNum 42 and CardName "C1" give
        /// "Order 42 (C1)".
        /// </summary>
        public string Title {
            get {
                string title = ObjectTypeToNameHelper.GetNameFromObjectType(ObjectType);

                if (DocNum != 0) {
                    title += $" {DocNum}";
                }

                if (!string.IsNullOrWhiteSpace(CardName)) {
                    title += " (" + CardName + ")";
                }

                return title;
            }
        }
        /// <summary>
        /// For example, a DocumentTotal of 167 with PaidSum 50 gives 117.
        /// </summary>
        public decimal BalanceDue => DocumentTotal - PaidSum;
        /// <summary>
        /// A saved document (nonzero DocEntry) fixes its customer; a new document with DocEntry 0
        /// does not.
        /// </summary>
        public bool IsCustomerReadOnly => DocEntry != 0;
        public bool IsCustomerSelectionEnabled { get; set; }

        public bool IsCustomerSelectionReadOnly => !IsCustomerSelectionEnabled;

        /// <summary>
        /// The posting date is never editable, whatever the document's state.
        /// </summary>
        public bool IsPostingDateEditable => false;

        /// <summary>
        /// &amp;&amp; binds tighter than ||, so new documents are always editable. Saved documents
        /// are editable only when nothing is paid and no line is partially paid. Because ||
        /// short-circuits, PaidSum is read only for saved documents.
        /// </summary>
        public bool IsDueDateEditable => DocEntry == 0 || PaidSum == decimal.Zero && !IsPartiallyDone;

        /// <summary>
        /// The document date follows the same rule as the due date.
        /// </summary>
        public bool IsDocDateEditable => IsDueDateEditable;

        /// <summary>
        /// The bill-to address follows the same rule as the due date.
        /// </summary>
        public bool IsBillToAddressEditable => IsDueDateEditable;

        /// <summary>
        /// Reads as (new, or no partially paid line and a sales document) and open. A document that
        /// is not open therefore never allows discount edits.
        /// </summary>
        public bool IsDiscountEditable => (DocEntry == 0 || !IsPartiallyDone && IsSalesDocument) && IsDocumentOpen;

        /// <summary>
        /// Only status "O" counts as open; any other code, including null, reads as not open.
        /// </summary>
        public bool IsDocumentOpen => StatusCode == "O";

        /// <summary>
        /// Checks the lines in parallel and returns true once any line reports IsPartiallyPaid. An
        /// empty line list gives false.
        /// </summary>
        private bool IsPartiallyDone => Lines.AsParallel().Any(x => x.IsPartiallyPaid);

        /// <summary>
        /// Stores lines, addresses and UDF lists as passed, so the lines argument must be non-null
        /// for the line-based sums to work. paidSum is stored as PaidSumLocal, the value PaidSum
        /// returns for CurrencySource.Document.
        /// </summary>
        public SapDocument(
            string database,
            ObjectType objectType,
            int docEntry,
            int docNum,
            string cardCode,
            string cardName,
            int contactPersonCode,
            string referenceNumber,
            INumberingSeries numberingSeries,
            string statusCode,
            DateTime docDate,
            DateTime docDueDate,
            DateTime taxDate,
            int salesEmployeeCode,
            int employeeOwnerId,
            string remarks,
            decimal headerLevelDiscountPercentage,
            int paymentTermsCode,
            string projectCode,
            CurrencySource currencySource,
            string documentCurrency,
            decimal documentCurrencyRate,
            string systemCurrency,
            decimal systemCurrencyRate,
            string localCurrency,
            decimal documentTotal,
            decimal documentTotalSystem,
            decimal documentTotalBp,
            decimal taxSum,
            decimal taxSumSystem,
            decimal taxSumBp,
            decimal freight,
            decimal freightSystem,
            decimal freightBp,
            decimal paidSum,
            decimal paidSumSystem,
            decimal paidSumBp,
            DocumentAddress shipToAddress,
            DocumentAddress billToAddress,
            ItemOrService itemOrService,
            List<ISapDocumentLine> lines,
            List<IUdfEx> udfs) {
            Database = database;
            ObjectType = objectType;
            DocEntry = docEntry;
            DocNum = docNum;
            CardCode = cardCode;
            CardName = cardName;
            ContactPersonCode = contactPersonCode;
            ReferenceNumber = referenceNumber;
            NumberingSeries = numberingSeries;
            StatusCode = statusCode;
            DocDate = docDate;
            DocDueDate = docDueDate;
            TaxDate = taxDate;
            SalesEmployeeCode = salesEmployeeCode;
            EmployeeOwnerId = employeeOwnerId;
            Remarks = remarks;
            HeaderLevelDiscountPercentage = headerLevelDiscountPercentage;
            PaymentTermsCode = paymentTermsCode;
            ProjectCode = projectCode;
            CurrencySource = currencySource;
            DocumentCurrency = documentCurrency;
            DocumentCurrencyRate = documentCurrencyRate;
            SystemCurrency = systemCurrency;
            SystemCurrencyRate = systemCurrencyRate;
            LocalCurrency = localCurrency;
            Freight = freight;
            PaidSumLocal = paidSum;
            PaidSumBp = paidSumBp;
            PaidSumSystem = paidSumSystem;
            ShipToAddress = shipToAddress;
            BillToAddress = billToAddress;
            ItemOrService = itemOrService;
            Lines = lines;
            Udfs = udfs;
        }

        /// <summary>
        /// Starts with empty lists and blank address and numbering objects, so the computed sums
        /// and ContainsData can run on a fresh document.
        /// </summary>
        public SapDocument() {
            Lines = new List<ISapDocumentLine>();
            ShipToAddress = new DocumentAddress();
            BillToAddress = new DocumentAddress();
            NumberingSeries = new NumberingSeries();
            Udfs = new List<IUdfEx>();
        }

        /// <summary>
        /// The object initializer runs after the parameterless constructor, so the result has empty
        /// lines and blank addresses. DocEntry stays 0, which makes this a new document whose
        /// customer selection is enabled.
        /// </summary>
        public static SapDocument CreateNewObject(string database, ObjectType objectType, string cardCode) =>
            new SapDocument {
                Database = database, ObjectType = objectType, CardCode = cardCode, IsCustomerSelectionEnabled = true
            };

        /// <summary>
        /// Converts an absolute discount into a percentage of the summed line totals; for example,
        /// 15 off lines totalling 150 gives 10. With a zero total, it returns the current
        /// percentage unchanged, because decimal division by zero would throw.
        /// </summary>
        public decimal CalculateHeaderLevelDiscountPercentage(decimal headerLevelDiscountAmount) {
            decimal total = Lines.Sum(x => x.LineTotal);

            if (total == decimal.Zero) {
                return HeaderLevelDiscountPercentage;
            }

            return headerLevelDiscountAmount / total * 100;
        }

        /// <summary>
        /// Decides which missing rates matter: a zero rate is irrelevant when its currency equals
        /// the local currency. For example, with both rates zero and local and system both EUR, a
        /// USD document needs only the document rate. If local is EUR and system is USD, all rates
        /// are needed.
        /// </summary>
        public CurrencyValidationResult ValidateIfNeededCurrenciesAreThere() {
            if (DocumentCurrencyRate == decimal.Zero && SystemCurrencyRate == decimal.Zero) {
                if (LocalCurrency == SystemCurrency) {
                    return LocalCurrency == DocumentCurrency
                        ? CurrencyValidationResult.MissingRatesNotRelevant
                        : CurrencyValidationResult.NeedDocumentCurrencyRate;
                }

                return CurrencyValidationResult.NeedAllCurrencyRates;
            }

            // At this point the system rate is set, so only the document currency's relation to
            // the local currency decides the result.
            if (DocumentCurrencyRate == decimal.Zero) {
                if (LocalCurrency == DocumentCurrency) {
                    return CurrencyValidationResult.MissingRatesNotRelevant;
                }

                return CurrencyValidationResult.NeedDocumentCurrencyRate;
            }

            // At this point the document rate is set, so a missing system rate matters only when
            // the system currency differs from the local currency.
            if (SystemCurrencyRate == decimal.Zero) {
                if (LocalCurrency == SystemCurrency) {
                    return CurrencyValidationResult.MissingRatesNotRelevant;
                }

                return CurrencyValidationResult.NeedDocumentCurrencyRateAndSystemCurrencyRate;
            }

            // Both rates are nonzero, so nothing is missing.
            return CurrencyValidationResult.MissingRatesNotRelevant;
        }

        /// <summary>
        /// For example, lines of 100 and 50 with a 10 percent header discount and freight 5 give
        /// 150 + TaxSum + 5 - 15.
        /// </summary>
        private decimal CalculateTotal() =>
            Lines.Sum(x => x.LineTotal) + TaxSum + Freight - HeaderLevelDiscountAmount;

        /// <summary>
        /// Selects one stored paid amount by CurrencySource. Any other enum value throws
        /// ArgumentOutOfRangeException, which then surfaces from PaidSum and BalanceDue.
        /// </summary>
        private decimal CalculatePaidSum() {
            switch (CurrencySource) {
                case CurrencySource.Document:
                    return PaidSumLocal;
                case CurrencySource.System:
                    return PaidSumSystem;
                case CurrencySource.BusinessPartner:
                    return PaidSumBp;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Each line computes its own tax from the header discount percentage, so changing the
        /// percentage changes both TaxSum and DocumentTotal.
        /// </summary>
        private decimal CalculateTaxSum() => Lines.Sum(x => x.GetTaxSum(HeaderLevelDiscountPercentage));

        /// <summary>
        /// Applies the percentage to the pre-tax line sum only; for example, line totals summing to
        /// 150 at 10 percent give 15.
        /// </summary>
        private decimal CalculateHeaderLevelDiscountAmount() =>
            Lines.Sum(x => x.LineTotal) * HeaderLevelDiscountPercentage / 100;
    }
}
