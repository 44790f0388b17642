/*
 * Plain data classes passed through IPosConnector. DocumentRequest and its nested parts describe a
 * document, with its items, payments, and header and footer messages. DocumentResponse and
 * OkcPaymentResponse carry the result back. The list classes send and return department, tax and
 * bank settings, and OkcZFisBilgi picks a Z number and receipt number for reports and copies. The
 * classes hold no logic and create no list by default, so each collection stays null until a
 * caller assigns it.
 */
using System;
using System.Collections.Generic;

namespace Telbetra.Pos.BaseLibrary.Models
{
    public class OkcFileUpload
    {
        public string FilePath { get; set; }
        public string FileName { get; set; }
    }

    public class BankList
    {
        /// <summary>
        /// Both GetBankList and GetYemekList on IPosConnector return this type.
        /// </summary>
        public List<BankItem> Items { get; set; }
    }

    public class BankItem
    {
        public string Name { get; set; }
        /// <summary>
        /// BankaId and PavoTerminalId share their names with the fields on PaymentItem, so an entry
        /// here can fill a payment's identifiers directly.
        /// </summary>
        public int BankaId { get; set; }
        public int IngenicoAppId { get; set; }
        public string PavoTerminalId { get; set; }
    }
    public class DocumentRequest
    {
        /// <summary>
        /// Nothing here ties DocType to the nested sections below, so a request can carry any
        /// combination of them, or none, whatever its DocType.
        /// </summary>
        public OkcDocumentTypes DocType { get; set; }
        public int DocumentId { get; set; }
        public bool OkcOpenDrawer { get; set; }

        public DocumentPavoCustomerInfo PavoCustomerInfo { get; set; }
        public DocumentPavoCariTahsilat PavoCariTahsilat { get; set; }
        public DocumentPavoNotify PavoNotify { get; set; }
        public DocumentOkcFatura OkcFatura { get; set; }

        public DocumentCari OkcCariTahsilat { get; set; }
        public DocumentIadeFisi IadeFisi { get; set; }

        public DocumentGiderPusulasi OkcGiderPusulasi { get; set; }

        /// <summary>
        /// This discount applies to the whole document and is separate from the Discount on each
        /// DocumentItem.
        /// </summary>
        public DocumentItemDiscount Discount { get; set; }
        public List<DocumentItem> Items { get; set; }

        public List<PaymentItem> Payments { get; set; }
        public List<MessageItem> HeaderMessages { get; set; }
        public List<MessageItem> FooterMessages { get; set; }
        /// <summary>
        /// Defaults to 3 when a request is created without setting it. The class puts no bounds on
        /// it, so zero or a negative value is kept as given.
        /// </summary>
        public int PaymentRetryCounter { get; set; } = 3;

    }

    public class DocumentItem
    {
        public int Departmant { get; set; }
        public string Name { get; set; }
        public string Barcode { get; set; }
        /// <summary>
        /// Quantity and Price are decimal, so values such as 0.5 and 12.34 keep their exact decimal
        /// digits when multiplied or summed.
        /// </summary>
        public decimal Quantity { get; set; }
        public decimal Price { get; set; }
        public int Unit { get; set; }
        /// <summary>
        /// TaxRate is an int here, while OkcDepartmantItem.TaxRate and OkcTaxItem.Rate are decimal,
        /// so an item can't carry a fractional rate.
        /// </summary>
        public int TaxRate { get; set; }
        public bool Konaklama { get; set; }
        public DocumentItemDiscount Discount { get; set; }
    }

    public class DocumentPavoCustomerInfo
    {
        public OkcCustomerTypes CustomerType { get; set; }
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

    public class DocumentPavoNotify
    {
        public bool SendEMailNotification { get; set; }
        public bool SendPhoneNotification { get; set; }
        public string NotificationEMail { get; set; }
        public string NotificationPhone { get; set; }
    }

    public class DocumentItemDiscount
    {
        /// <summary>
        /// Type chooses between a percentage and a value discount. Amount and Percentage both exist
        /// side by side, and nothing here clears the unused one.
        /// </summary>
        public OkcDiscountTypes Type { get; set; }
        public string Description { get; set; }
        public decimal Amount { get; set; }
        /// <summary>
        /// Percentage is an int, so 12.5 percent can't be expressed.
        /// </summary>
        public int Percentage { get; set; }
    }

    public class PaymentItem
    {
        public int DocumentPaymentId { get; set; }
        public PaymentTypes Type { get; set; }
        public decimal Amount { get; set; }
        /// <summary>
        /// Left unset, Installment is 0.
        /// </summary>
        public int Installment { get; set; }
        public int BankaId { get; set; }
        public string PavoTerminalId { get; set; }
        public bool QRCode { get; set; }
        public string Rrn { get; set; }
        public string AuthorizationCode { get; set; }
        /// <summary>
        /// DateOfPayment is nullable, so it can hold no value at all, unlike the other DateTime
        /// fields in these models, which fall back to DateTime.MinValue.
        /// </summary>
        public DateTime? DateOfPayment { get; set; }
        public decimal RefundLoyaltyAmount { get; set; }
        public string TerminalId { get; set; }
        public string MerchantId { get; set; }
        public int Batch { get; set; }
        public int Stan { get; set; }
    }

    public class MessageItem
    {
        public string Text { get; set; }
        /// <summary>
        /// Size and Alignment default to SIZE_12 and LEFT, the zero members of their enums, when
        /// not set.
        /// </summary>
        public MessageTypes MsgType { get; set; }
        public bool IsBold { get; set; }
        public FontSizes Size { get; set; }
        public FontAlignment Alignment { get; set; }
        /// <summary>
        /// The three Pavo sizing fields default to 0 when a message doesn't set them.
        /// </summary>
        public int PavoLineHeight { get; set; }
        public int PavoLineWidth { get; set; }
        public int PavoQrSize { get; set; }
    }

    public class DocumentOkcFatura
    {
        public string DocNo { get; set; }
        public string Vkn { get; set; }
        /// <summary>
        /// DocDate isn't nullable, so an unset date reads as DateTime.MinValue.
        /// </summary>
        public DateTime DocDate { get; set; }
    }

    public class DocumentGiderPusulasi
    {
        public string AliciAdSoyad { get; set; }
        public string AliciAdres { get; set; }
        public string AliciUnvan { get; set; }
        public string SatisAdSoyad { get; set; }

        public string FaturaSeri { get; set; }
        public int FaturaSira { get; set; }
        public DateTime FaturaTarihi { get; set; }
        /// <summary>
        /// Iptal defaults to false, the same as DocumentIadeFisi.Iptal.
        /// </summary>
        public bool Iptal { get; set; }

    }

    public class DocumentIadeFisi
    {
        public bool Iptal { get; set; }
        public string PavoFaturaNo { get; set; }
    }

    public class DocumentCari
    {
        public string AdSoyad { get; set; }
        public string Vkn { get; set; }
        public string Tc { get; set; }
        public string FaturaDocNo { get; set; }
        public DateTime FaturaTarihi { get; set; }
    }

    public class DocumentPavoCariTahsilat
    {
        public string Description { get; set; }
        public string FaturaNo { get; set; }
        public DateTime FaturaTarihi { get; set; }
    }
    public class OkcDepartmantList
    {
        public List<OkcDepartmantItem> Items { get; set; }
        /// <summary>
        /// The password is part of the model, just as OkcZFisBilgi carries its own Password.
        /// </summary>
        public string Password { get; set; }
    }
    public class OkcDepartmantItem
    {
        public int Index { get; set; }
        /// <summary>
        /// A department holds both a decimal TaxRate and a TaxIndex. Nothing checks that the index
        /// points to an OkcTaxItem with the same rate.
        /// </summary>
        public decimal TaxRate { get; set; }
        public int TaxIndex { get; set; }
        public string Name { get; set; }
        public bool YemekCeki { get; set; }
    }
    public class DocumentResponse
    {
        /// <summary>
        /// Success and ErrorMsg give the overall outcome. The other fields are plain values, left
        /// null or zero unless a connector sets them.
        /// </summary>
        public bool Success { get; set; }
        public string ErrorMsg { get; set; }
        public int DocumentId { get; set; }
        public string Zno { get; set; }
        public string FisNo { get; set; }
        public string DocType { get; set; }
        public string OkcSerialNo { get; set; }
        public DateTime Time { get; set; }
        public string SaleNumber { get; set; }

        public string FaturaNo { get; set; }
        public string DocumentNo { get; set; }
        public string UUid { get; set; }
        public string FaturaUrl { get; set; }
        /// <summary>
        /// Each OkcPaymentResponse has a DocumentPaymentId field, named like the one in
        /// PaymentItem, so a result can be matched to the payment it answers.
        /// </summary>
        public List<OkcPaymentResponse> Payments { get; set; }
    }

    public class OkcPaymentResponse
    {
        public int DocumentPaymentId { get; set; }
        public PaymentTypes Type { get; set; }
        public PaymentSubTypes SubType { get; set; }
        public int Batch { get; set; }
        public int Stan { get; set; }

        public int BankId { get; set; }
        public string AuthorizeCode { get; set; }
        public string TerminalId { get; set; }
        public string MerchantId { get; set; }
        public string Rrn { get; set; }
        public string BankName { get; set; }
        public int Installment { get; set; }
        public int ProvisionId { get; set; }
        public int IssuerId { get; set; }
        public decimal PaidTotal { get; set; }

        public decimal LoyaltyAmount { get; set; }
        /// <summary>
        /// Each payment result carries its own Success and Error, apart from the Success flag on
        /// the whole DocumentResponse.
        /// </summary>
        public string Error { get; set; }
        public bool Success { get; set; }
    }
    public class OkcTaxList
    {
        public List<OkcTaxItem> Items { get; set; }
    }
    public class OkcTaxItem
    {
        public int Index { get; set; }
        public decimal Rate { get; set; }
    }
    public class OkcZFisBilgi
    {
        /// <summary>
        /// ZNo and FisNo default to 0 when a caller leaves them unset.
        /// </summary>
        public int ZNo { get; set; }
        public int FisNo { get; set; }
        public string Password { get; set; }
    }
}
