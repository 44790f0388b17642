/*
 * Data shapes exchanged with a Pavo payment device, with no behaviour of their own. Every request
 * type derives from PavoRequestBase and every typed response from PavoResponseBase, so both
 * directions carry a PavoTransactionHandle. Most request wrappers place their payload under a
 * property named Sale. The two sale payloads share their notification, card-read, receipt and
 * printable settings through PavoSaleRequestBase. Initializers give some properties non-zero
 * defaults, so a newly constructed object already carries those values until the caller overwrites
 * them.
 */
using System;
using System.Collections.Generic;

namespace Telbetra.PosLibrary.Pavo.Models
{
    /// <summary>
    /// Wraps the void payload under Sale. The TransactionHandle is inherited from PavoRequestBase.
    /// </summary>
    public class PavoVoidRequest: PavoRequestBase
    {
        public PavoVoidRequestData Sale { get; set; }
    }

    /// <summary>
    /// Does not derive from PavoSaleRequestBase, so it declares its own copies of SelectedSlots,
    /// AllowDismissCardRead, CardReadTimeout, SendResponseBeforePrint and ReceiptInformation.
    /// Changing a default in the base class does not change these.
    /// </summary>
    public class PavoVoidRequestData
    {
        public int Id { get; set; }
        public string InvoiceNo { get; set; }
        public string OrderNo { get; set; }
        /// <summary>
        /// IsVoid and EnableRefundMediatorsOnVoidFailure start false here, while the same two flags
        /// on PavoAbandonOptions start true.
        /// </summary>
        public bool IsVoid { get; set; }
        public bool EnableRefundMediatorsOnVoidFailure { get; set; }
        public List<string> SelectedSlots { get; set; }
        public bool SkipPaymentSummary { get; set; }
        /// <summary>
        /// Starts true. A caller must set it to false explicitly to turn it off.
        /// </summary>
        public bool AllowDismissCardRead { get; set; } = true;
        public int CardReadTimeout { get; set; } = 60;
        public bool SendResponseBeforePrint { get; set; } = true;
        /// <summary>
        /// Stays null unless assigned, because there is no initializer.
        /// </summary>
        public PavoReceiptInformation ReceiptInformation { get; set; }
    }

    /// <summary>
    /// Uses the same wrapper pattern as the other requests, with the payload under Sale.
    /// </summary>
    public class PavoCariTahsilatRequest : PavoRequestBase
    {
        public PavoCariTahsilatRequestData Sale { get; set; }
    }

    /// <summary>
    /// Inherits every shared sale setting from PavoSaleRequestBase. Unlike PavoSaleRequestData, it
    /// carries a single TotalAmount and a list of invoices rather than sale items.
    /// </summary>
    public class PavoCariTahsilatRequestData : PavoSaleRequestBase
    {
        public string OrderNo { get; set; }
        /// <summary>
        /// A plain int with no enum constraining its values in this file.
        /// </summary>
        public int IntegrationSaleType { get; set; }
        public decimal TotalAmount { get; set; }
        public string SaleReason { get; set; }
        public List<PavoInvoiceData> InvoiceData { get; set; }
    }

    /// <summary>
    /// EodResult holds one entry per returned result. Each entry pairs a MediatorId with its own
    /// success flag.
    /// </summary>
    public class PavoEodResponse : PavoResponseBase
    {
        public List<PavoEodResponseData> EodResult { get; set; }
    }

    public class PavoEodResponseData
    {
        public string MediatorId { get; set; }
        /// <summary>
        /// Holds Base64 text. Nothing in this file decodes it into image bytes.
        /// </summary>
        public string Base64Image { get; set; }
        public bool IsSucceeded { get; set; }
    }

    public class PavoEodRequest : PavoRequestBase
    {
        public PavoEodRequestInfo Sale { get; set; }
    }

    public class PavoEodRequestInfo
    {
        public PavoEodRequestAdditional AdditionalInfo { get; set; }
    }

    /// <summary>
    /// These property names are lowercase as written, so a name-based serializer emits them in that
    /// case. receiptWidth defaults to "58mm", the same value as
    /// PavoReceiptInformation.ReceiptWidth.
    /// </summary>
    public class PavoEodRequestAdditional
    {
        public bool print { get; set; }
        public bool receiptImage { get; set; }
        public string receiptWidth { get; set; } = "58mm";
        public bool useSummary { get; set; }
    }

    /// <summary>
    /// Does not derive from PavoResponseBase. It reports success through Success and ErrorMsg
    /// instead of HasError and ErrorCode, and keeps the payload as the raw string Result.
    /// </summary>
    public class PavoHttpResponse
    {
        public bool Success { get; set; }
        public string ErrorMsg { get; set; }
        public string Result { get; set; }
    }

    public class PavoDeviceInfoRequest : PavoRequestBase
    {
        public PavoDeviceInfo DeviceInfo { get; set; }
    }

    public class PavoDeviceInfo
    {
        public PavoDeviceAdditionalInfo AdditionalInfo { get; set; }
    }

    /// <summary>
    /// Each flag has a same-named field in PavoDeviceInfoDataResponse: SerialNumber, FingerPrint,
    /// TerminalSettings and ListTerminals. All four flags start false.
    /// </summary>
    public class PavoDeviceAdditionalInfo
    {
        public bool serialNumber { get; set; }
        public bool fingerPrint { get; set; }
        public bool terminalSettings { get; set; }
        public bool listTerminals { get; set; }
    }

    public class PavoDeviceInfoResponse : PavoResponseBase
    {
        public PavoDeviceInfoDataResponse Data { get; set; }
    }

    public class PavoDeviceInfoDataResponse
    {
        public string SerialNumber { get; set; }
        public string FingerPrint { get; set; }
        /// <summary>
        /// NetworkStatus has no matching request flag in PavoDeviceAdditionalInfo.
        /// </summary>
        public bool NetworkStatus { get; set; }
        public PavoTerminalSettings TerminalSettings { get; set; }
        public List<PavoListTerminal> ListTerminals { get; set; }
    }

    public class PavoTerminalSettings
    {
        public string TerminalId { get; set; }
        public string SerialNumber { get; set; }
        public string Model { get; set; }
        public string ApplicationVersion { get; set; }
        /// <summary>
        /// Typed as string rather than bool, unlike IsUnattendedMode below.
        /// </summary>
        public string IsActive { get; set; }
        public string TerminalSalesType { get; set; }
        public bool IsUnattendedMode { get; set; }
    }

    public class PavoListTerminal
    {
        public int AcquirerId { get; set; }
        public string AcquirerName { get; set; }
        public string TerminalLabel { get; set; }
        public string TerminalId { get; set; }
        public string MerchantId { get; set; }
        public int LoyaltyIndex { get; set; }
        /// <summary>
        /// A list of strings. Its entries are not tied to the CurrencyCode properties by any type
        /// in this file.
        /// </summary>
        public List<string> AvailableCurrencyList { get; set; }
    }

    /// <summary>
    /// Common response header. The type carries no rule that ties HasError to ErrorCode or Message.
    /// </summary>
    public class PavoResponseBase
    {
        public bool HasError { get; set; }
        /// <summary>
        /// Nullable, so "no code supplied" stays distinct from a code of 0.
        /// </summary>
        public int? ErrorCode { get; set; }
        public string Message { get; set; }
        public PavoTransactionHandle TransactionHandle { get; set; }
    
    }

    public class PavoReportRequest : PavoRequestBase
    {
        /// <summary>
        /// A free-form string. No enum in this file limits which report types may be requested.
        /// </summary>
        public string ReportType { get; set; }
    }

    /// <summary>
    /// Both flags default to true. A PavoSaleRequestData whose AbandonOptions is set to a fresh
    /// instance therefore asks for both.
    /// </summary>
    public class PavoAbandonOptions
    {
        public bool IsVoid { get; set; } = true;
        public bool EnableRefundMediatorsOnVoidFailure { get; set; } = true;
    }

    public class PavoAllowedPaymentMediator
    {
        public int Mediator { get; set; }
    }

    /// <summary>
    /// Amount and ExchangeRate are ints here, while the sale request uses decimal for its prices
    /// and ExchangeRate. A fractional amount cannot be stored in this type.
    /// </summary>
    public class PavoExternalPayments
    {
        public int Type { get; set; }
        public int Mediator { get; set; }
        public int Brand { get; set; }
        public string CardNo { get; set; }
        public string AuthorizationCode { get; set; }
        public int Amount { get; set; }
        /// <summary>
        /// Defaults to "TRY", matching PavoSaleRequestData.CurrencyCode.
        /// </summary>
        public string CurrencyCode { get; set; } = "TRY";
        public int ExchangeRate { get; set; } = 1;
        public string ExternalReferenceText { get; set; }
    }

    /// <summary>
    /// Customer and merchant printing start true. The customer copy and the three image, JSON and
    /// text outputs start false until enabled.
    /// </summary>
    public class PavoReceiptInformation
    {
        /// <summary>
        /// The three Enabled flags have same-named output fields on PavoSaleResponseData:
        /// CustomerReceiptImage and MerchantReceiptImages, then the Json and Text pairs.
        /// </summary>
        public bool ReceiptImageEnabled { get; set; }
        public bool ReceiptJsonEnabled { get; set; }
        public bool ReceiptTextEnabled { get; set; }
        public bool PrintCustomerReceipt { get; set; } = true;
        public bool PrintMerchantReceipt { get; set; } = true;
        public bool PrintCustomerReceiptCopy { get; set; }
        public string ReceiptWidth { get; set; } = "58mm";
        public bool EnableExchangeRateField { get; set; }
    }

    /// <summary>
    /// A key and value pair. Print is a per-entry flag that starts false.
    /// </summary>
    public class PavoAdditionalInfo
    {
        public string Key { get; set; }
        public string Value { get; set; }
        public bool Print { get; set; }
    }

    /// <summary>
    /// Uses lowercase property names like PavoTopPrintableItems, and adds offset and margin fields.
    /// </summary>
    public class PavoTopPrintableChildren
    {
        public string type { get; set; }
        public string alignment { get; set; }
        public int offset { get; set; }
        public string text { get; set; }
        public int leftMargin { get; set; }
        public int rightMargin { get; set; }
    }

    public class PavoInvoiceData
    {
        public string InvoiceNo { get; set; }
        /// <summary>
        /// Kept as a string, not a DateTime, so its format is whatever the caller writes.
        /// </summary>
        public string InvoiceDate { get; set; }
    }

    public class PavoPaymentMediatorsResponse : PavoResponseBase
    {
        public PavoPaymentMediatorsData Data { get; set; }
    }

    public class PavoPaymentMediatorsData
    {
        public List<PavoPaymentMediatorItem> PaymentMediators { get; set; }
    }

    public class PavoPaymentMediatorItem
    {
        public int Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Typed as PavoPaymentTypes. That enum has no member for 0, so an unset value is not one
        /// of its named members.
        /// </summary>
        public PavoPaymentTypes PaymentTypeId { get; set; }
        public bool IsExternal { get; set; }
        public bool IsOffline { get; set; }
        public int MediatorGroupId { get; set; }
        /// <summary>
        /// One list per mediator. Each entry repeats its MediatorId alongside an operation type, an
        /// amount and a description.
        /// </summary>
        public List<PavoPaymentMediatorOperationTypes> PaymentMediatorOperationTypes { get; set; }
        public bool AllowCurrency { get; set; }
    }

    public class PavoPaymentMediatorOperationTypes
    {
        public int MediatorId { get; set; }
        public int OperationTypeId { get; set; }
        public decimal Amount { get; set; }
        public string Description { get; set; }
    }
    public class PavoReportResponse : PavoResponseBase
    {
        public PavoReportData Data { get; set; }
    }

    public class PavoReportData
    {
        public string ReportResult { get; set; }
        public List<string> Images { get; set; }
        /// <summary>
        /// A list of PavoReportDataItem, which so far carries only a single flag.
        /// </summary>
        public List<PavoReportDataItem> Datas { get; set; }
    }

    public class PavoReportDataItem
    {
        public bool ShowOwnerBranchName { get; set; }
    }

    /// <summary>
    /// Settings shared by both sale payloads. Card-read and response-timing defaults live here and
    /// are inherited by PavoSaleRequestData and PavoCariTahsilatRequestData.
    /// </summary>
    public class PavoSaleRequestBase
    {
        public string RefererApp { get; set; }
        public string RefererAppVersion { get; set; }
        public string NotificationPhone { get; set; } = "";
        public bool SendPhoneNotification { get; set; }
        public bool SendEMailNotification { get; set; }
        public string NotificationEMail { get; set; }
        public bool ShowCreditCardMenu { get; set; }
        public List<string> SelectedSlots { get; set; }
        public List<string> SelectedTerminals { get; set; }
        public bool SkipAmountCash { get; set; }
        public bool AskCustomer { get; set; }
        public bool TryAgainOnPaymentFailure { get; set; }
        public bool AllowDismissCardRead { get; set; } = true;
        /// <summary>
        /// Defaults to 60. The unit is not stated in this type.
        /// </summary>
        public int CardReadTimeout { get; set; } = 60;
        /// <summary>
        /// Starts true, unlike most other flags in this class.
        /// </summary>
        public bool CancelPaymentLater { get; set; } = true;
        public bool SendResponseBeforePrint { get; set; } = true;
        /// <summary>
        /// Left null unless assigned. None of the lists in this class have an initializer.
        /// </summary>
        public List<PavoPaymentInformation> PaymentInformations { get; set; }
        public PavoReceiptInformation ReceiptInformation { get; set; }
        public PavoCustomerParty CustomerParty { get; set; }
        public List<PavoTopPrintableItems> TopPrintableItems { get; set; }
        /// <summary>
        /// Reuses the PavoTopPrintableItems type, so top and bottom sections accept the same item
        /// kinds.
        /// </summary>
        public List<PavoTopPrintableItems> BottomPrintableItems { get; set; }
    }

    public class PavoSaleRequest : PavoRequestBase
    {
        public PavoSaleRequestData Sale { get; set; }
    }

    /// <summary>
    /// The main sale payload. It also serves as the base for PavoInitiateSaleRequest, which adds
    /// nothing.
    /// </summary>
    public class PavoSaleRequestData : PavoSaleRequestBase
    {        
        public string OrderNo { get; set; }
        public int MainDocumentType { get; set; }
        public decimal GrossPrice { get; set; }
        public decimal TotalPrice { get; set; }
        /// <summary>
        /// Defaults to "TRY" with an ExchangeRate of 1. A foreign-currency sale must set both.
        /// </summary>
        public string CurrencyCode { get; set; } = "TRY";
        public decimal ExchangeRate { get; set; } = 1;
        public PavoPriceEffect PriceEffect { get; set; }
        public string DocumentNote { get; set; }
        public bool EnableAllTerminalsOnRetry { get; set; }
        public int InstallmentCount { get; set; }
        public bool ReferOtherMediatorsToRetryPayment { get; set; }
        /// <summary>
        /// Null unless assigned. Assigning a new PavoAbandonOptions gives both of its flags the
        /// value true.
        /// </summary>
        public PavoAbandonOptions AbandonOptions { get; set; }
        public bool ContinuePaymentWithCardInserted { get; set; }
        public List<PavoAddedSaleItem> AddedSaleItems { get; set; }
        public List<PavoAllowedPaymentMediator> AllowedPaymentMediators { get; set; }
        public List<PavoAdditionalInfo> AdditionalInfo { get; set; }
        /// <summary>
        /// The only reserved field with an initializer. Reserved01 and Reserved02 appear only on
        /// the response.
        /// </summary>
        public string Reserved03 { get; set; } = "";
    }

    public class PavoSaleResponse : PavoResponseBase
    {
        public PavoSaleResponseData Data { get; set; }
    }

    /// <summary>
    /// Echoes many of the request fields, such as OrderNo, the prices and the notification
    /// settings, alongside identifiers assigned on the device side.
    /// </summary>
    public class PavoSaleResponseData
    {
        public int Id { get; set; }
        public string SaleNumber { get; set; }
        public DateTime SaleDate { get; set; }
        public bool IsOffline { get; set; }
        public string OrderNo { get; set; }
        public int TypeId { get; set; }
        public int StatusId { get; set; }
        public decimal GrossPrice { get; set; }
        public decimal TotalPrice { get; set; }
        public decimal TotalVATAmount { get; set; }
        public int MerchantId { get; set; }
        public int TerminalId { get; set; }
        public string TerminalSerialNo { get; set; }
        public int ApplicationId { get; set; }
        public string Reserved01 { get; set; }
        public string Reserved02 { get; set; }
        public bool MultiPayment { get; set; }
        public bool MultiDocument { get; set; }
        public string GMUVersion { get; set; }
        public string RefererApp { get; set; }
        public string RefererAppVersion { get; set; }
        public string NotificationPhone { get; set; }
        public bool SendPhoneNotification { get; set; }
        public string NotificationEMail { get; set; }
        public bool SendEMailNotification { get; set; }

        /// <summary>
        /// Each list stays null if the response omits it. Readers should check for null before
        /// iterating.
        /// </summary>
        public List<PavoAddedSaleItemResult> AddedSaleItems { get; set; }
        public List<PavoAddedPriceEffect> AddedPriceEffects { get; set; }
        public List<PavoAddedPayment> AddedPayments { get; set; }
        public PavoCustomerPartyResult CustomerParty { get; set; }
        public List<PavoFinancialDocument> FinancialDocuments { get; set; }

        /// <summary>
        /// The customer image is a single string, while the merchant images come as a list.
        /// </summary>
        public string CustomerReceiptImage { get; set; }
        public List<string> MerchantReceiptImages { get; set; }

        public string CustomerReceiptJson { get; set; }
        public string MerchantReceiptJson { get; set; }

        public string CustomerReceiptText { get; set; }
        public string MerchantReceiptText { get; set; }

        public string SaleUid { get; set; }
        public string ReturnUrl { get; set; }
        /// <summary>
        /// CancelRequested and IsInFlightSale are strings, not bools, so a caller must compare
        /// their text.
        /// </summary>
        public string CancelRequested { get; set; }
        public string SaleInquieryLink { get; set; }
        public string IsInFlightSale { get; set; }
        public List<PavoTaxItem> Taxes { get; set; }
    }

    /// <summary>
    /// The amount fields are decimal. ConvertedTotal is kept as its own value and is not computed
    /// from the other fields in this type.
    /// </summary>
    public class PavoAddedSaleItemResult
    {
        public int Id { get; set; }
        public int SaleId { get; set; }
        public int StatusId { get; set; }
        public string Name { get; set; }
        public decimal ItemQuantity { get; set; }
        public decimal UnitPriceAmount { get; set; }
        public decimal GrossPriceAmount { get; set; }
        public decimal TotalPriceAmount { get; set; }
        public decimal VATAmount { get; set; }
        public decimal VATRate { get; set; }
        public string ReservedText { get; set; }
        public string UnitName { get; set; }
        public string TaxGroupId { get; set; }
        public bool IsGeneric { get; set; }
        public decimal ConvertedTotal { get; set; }
    }

    public class PavoExternalPaymentItem
    {
        public int Id { get; set; }
        public int PaymentId { get; set; }
        public int PaymentMediatorId { get; set; }
        public string AuthorizationCode { get; set; }
        public string CardNo { get; set; }
        public int PaymentProviderBrandId { get; set; }
        public int SaleId { get; set; }
    }

    /// <summary>
    /// When IsExternal is set, ExternalPayment can carry the card and authorization details. The
    /// type itself does not enforce this pairing.
    /// </summary>
    public class PavoAddedPayment
    {
        public int Id { get; set; }
        public int SaleId { get; set; }
        public int StatusId { get; set; }
        public int MerchantId { get; set; }
        public decimal PaymentAmount { get; set; }
        public int PaymentTypeId { get; set; }
        public string AuthorizationIdResponse { get; set; }
        public int OperationTypeId { get; set; }
        public bool IsExternal { get; set; }
        public PavoExternalPaymentItem ExternalPayment { get; set; }
        public decimal ConvertedTotal { get; set; }
        public string ExternalReferenceText { get; set; }
    }

    /// <summary>
    /// Type nests an id, a name and a Cancellable flag for the document kind.
    /// </summary>
    public class PavoFinancialDocument
    {
        public int Id { get; set; }
        public string InvoiceNo { get; set; }
        public string InquiryLink { get; set; }
        public string DocumentNo { get; set; }
        public PavoFinancialDocumentType Type { get; set; }
    }

    public class PavoFinancialDocumentType
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public bool Cancellable { get; set; }
    }

    public class PavoTaxItem
    {
        public decimal TaxRate { get; set; }
        public decimal TotalTaxAmount { get; set; }
        public decimal TotalAmount { get; set; }
    }

    /// <summary>
    /// Starts at 1, so default(PavoPaymentTypes), which is 0, matches no named member.
    /// </summary>
    public enum PavoPaymentTypes
    {
        CASH = 1,
        CREDITCARD = 2,
        FOOD = 3,
        ACIKHESAP = 4
    }

    public class PavoCustomerParty
    {
        public int CustomerType { get; set; }
        public string FirstName { get; set; }
        public string MiddleName { get; set; }
        public string FamilyName { get; set; }
        public string CompanyName { get; set; }
        public string TaxNumber { get; set; }
        public string TaxOfficeCode { get; set; }
        public string TaxOfficeName { get; set; }
        public string Address { get; set; }
        public string Neighborhood { get; set; }
        public string District { get; set; }
        public string City { get; set; }
        public string Country { get; set; }
        public string Phone { get; set; }
        public string EMail { get; set; }
    }

    /// <summary>
    /// Adds no members. It exists so the response can use its own type with the same fields as
    /// PavoCustomerParty.
    /// </summary>
    public class PavoCustomerPartyResult : PavoCustomerParty
    {
    }

    /// <summary>
    /// Adds no members to PavoPriceEffect. It only gives the response list a distinct element type.
    /// </summary>
    public class PavoAddedPriceEffect : PavoPriceEffect
    {
    }

    /// <summary>
    /// One printable line: "dText" uses text, alignment, fontSize and fontWeight; "dLine" uses
    /// dashWidth; "dSpace" uses height; "dQRCode" uses qrData, size and alignment.
    /// </summary>
    public class PavoTopPrintableItems
    {
        /// <summary>
        /// Fields that do not apply to the chosen type keep their defaults: 0 for ints and null for
        /// strings.
        /// </summary>
        public string type { get; set; }
        public string text { get; set; }
        public string alignment { get; set; }
        public int fontSize { get; set; }
        public string fontWeight { get; set; }
        public int dashWidth { get; set; }
        public int height { get; set; }
        public string qrData { get; set; }
        public int size { get; set; }
    }

    /// <summary>
    /// The sale body the kiosk's PavoClient sends to InitiateSale and CompleteSale.
    /// </summary>
    public class PavoInitiateSaleRequest : PavoSaleRequestData
    {
    }

    /// <summary>
    /// The same handle type is carried by both PavoRequestBase and PavoResponseBase.
    /// </summary>
    public class PavoTransactionHandle
    {
        public string SerialNumber { get; set; }
        public DateTime TransactionDate { get; set; }
        /// <summary>
        /// Stored as long, not int, so the sequence does not wrap at the int maximum.
        /// </summary>
        public long TransactionSequence { get; set; }
        public string Fingerprint { get; set; }
    }
    /// <summary>
    /// The root of every request type. Its only member is the transaction handle.
    /// </summary>
    public class PavoRequestBase
    {
        public PavoTransactionHandle TransactionHandle { get; set; }
    }
}
