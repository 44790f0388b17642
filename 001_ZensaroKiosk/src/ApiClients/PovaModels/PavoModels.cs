/*
 * Defines the data shapes exchanged with the Pavo service. They hold only properties and no logic.
 * Requests and responses share a transaction handle: PavoRequest<T> pairs it with a payload, and
 * PavoResponse<T> returns it with an error flag, error code, message and typed data.
 * PavoSaleResultResponse is the deepest shape. It nests a sale's items, price effects, payments
 * (each with optional online card details), customer party and financial documents.
 */
using System;
using System.Collections.Generic;
using Telbetra.PosLibrary.Pavo.Models;

namespace Zensaro.Kiosk.ApiClients.PovaModels
{
	public class PavoAdditionalInfo
	{
		public string Key { get; set; }
		public string Value { get; set; }
		public bool Print { get; set; }
	}
	public class PavoFinancialDocumentType
	{
		public int Id { get; set; }
		public string Name { get; set; }
		public bool Cancellable { get; set; }

	}

	public class PavoFinancialDocument
	{
		public int Id { get; set; }
		public string InvoiceNo { get; set; }
		public string InquiryLink { get; set; }
		public string DocumentNo { get; set; }
		/// <summary>
		/// Type nests the whole document type object rather than an id, so its name and Cancellable
		/// flag travel with each document.
		/// </summary>
		public PavoFinancialDocumentType Type { get; set; }
	}

	public class PavoAddedSaleItemResult
	{

		public int Id { get; set; }
		public int SaleId { get; set; }
		public int StatusId { get; set; }
		public string Name { get; set; }
		/// <summary>
		/// Quantity is decimal, so a fractional amount such as 0.5 can be held, not only whole
		/// units.
		/// </summary>
		public decimal ItemQuantity { get; set; }
		public decimal UnitPriceAmount { get; set; }
		public decimal GrossPriceAmount { get; set; }
		public decimal TotalPriceAmount { get; set; }
		public decimal VATAmount { get; set; }
		public decimal VATRate { get; set; }
		public string ReservedText { get; set; }
		public string UnitName { get; set; }
		public int TaxGroupId { get; set; }
		public bool IsGeneric { get; set; }
		public decimal ConvertedTotal { get; set; }
	}

	public class PavoOnlinePayment
	{

		public int Id { get; set; }
		public int PaymentId { get; set; }
		public int SaleId { get; set; }
		public int PaymentMediatorId { get; set; }
		public string CardNo { get; set; }
		public string TransactionNo { get; set; }
		public string BatchNo { get; set; }
		public string AuthorizationCode { get; set; }
		public string Online { get; set; }
		public string AcquirerTransaction { get; set; }
		public string AcquirerName { get; set; }
		public string AcquirerId { get; set; }
		public string AdditionalData { get; set; }
	}

	public class PavoAddedPayment
	{
		public int Id { get; set; }
		public int SaleId { get; set; }
		public int StatusId { get; set; }
		public int MerchantId { get; set; }
		public decimal PaymentAmount { get; set; }
		public string CardNo { get; set; }
		public string ReservedText { get; set; }
		public int PaymentTypeId { get; set; }
		public int PaymentMediatorId { get; set; }
		public int OperationTypeId { get; set; }
		public bool IsExternal { get; set; }
		/// <summary>
		/// Holds the card-side transaction details for this payment. Its own PaymentId and SaleId
		/// fields tie it back to the payment and sale.
		/// </summary>
		public PavoOnlinePayment OnlinePayment { get; set; }
		public decimal ConvertedTotal { get; set; }
	}
	public class PavoAbandonOptions
	{
		public bool IsVoid { get; set; }
		public bool EnableRefundMediatorsOnVoidFailure { get; set; }
	}

	/// <summary>
	/// A generic envelope whose payload of type T always sits in the property named Sale, whatever
	/// T is.
	/// </summary>
	public class PavoRequest<T>
	{
		public PavoTransactionHandle TransactionHandle { get; set; }
		public T Sale { get; set; }
	}

	public class PavoPairingRequest
	{
		public PavoTransactionHandle TransactionHandle { get; set; }
	}

	public class PavoGetSaleResultRequest
	{
		/// <summary>
		/// Nullable so a request can leave the id unset; a plain int would hold 0 instead.
		/// </summary>
		public int? Id { get; set; }
		public string SaleNumber { get; set; }
		public string OrderNo { get; set; }
	}
	/// <summary>
	/// Inherits TransactionHandle from the pairing request, so a report request carries that handle
	/// plus the report type as a string.
	/// </summary>
	public class PavoCreateReportRequest : PavoPairingRequest
	{
		public string ReportType { get; set; }
	}
	/// <summary>
	/// Wraps any result type T with the shared error fields and the transaction handle, so one
	/// shape serves every call that returns data.
	/// </summary>
	public class PavoResponse<T>
	{
		public bool HasError { get; set; }
		public string ErrorCode { get; set; }
		public string Message { get; set; }
		public PavoTransactionHandle TransactionHandle { get; set; }
		public T Data { get; set; }
	}

	/// <summary>
	/// Has the same error flag and handle as PavoResponse&lt;T&gt; but no ErrorCode or Data, so a
	/// pairing reply carries only the flag, message and handle.
	/// </summary>
	public class PavoPairingResponse
	{
		public bool HasError { get; set; }
		public string Message { get; set; }
		public PavoTransactionHandle TransactionHandle { get; set; }
	}
	public class PavoSaleResultResponse
	{
		public int Id { get; set; }
		public string SaleNumber { get; set; }
		public bool IsOffline { get; set; }
		public string OrderNo { get; set; }
		public int TypeId { get; set; }
		public int StatusId { get; set; }
		/// <summary>
		/// Money amounts are decimal, which keeps values such as 0.10 exact instead of rounding
		/// them as binary floating point would.
		/// </summary>
		public decimal GrossPrice { get; set; }
		public decimal TotalPrice { get; set; }
		public decimal TotalVATAmount { get; set; }
		public int MerchantId { get; set; }
		public int TerminalId { get; set; }
		public int ApplicationId { get; set; }
		public string Reserved01 { get; set; }
		public int RawDocumentId { get; set; }
		public int SignedDocumentId { get; set; }
		public bool MultiPayment { get; set; }
		public bool MultiDocument { get; set; }
		public string GMUVersion { get; set; }
		public string RefererApp { get; set; }
		public string RefererAppVersion { get; set; }
		public bool SendPhoneNotification { get; set; }
		public string NotificationEMail { get; set; }
		public bool SendEMailNotification { get; set; }
		/// <summary>
		/// These collections have no initializer, so each stays null unless it is set.
		/// </summary>
		public List<PavoAddedSaleItemResult> AddedSaleItems { get; set; }
		public List<PavoAddedPriceEffect> AddedPriceEffects { get; set; }
		public List<PavoAddedPayment> AddedPayments { get; set; }
		public PavoCustomerParty CustomerParty { get; set; }
		public List<PavoFinancialDocument> FinancialDocuments { get; set; }
		public string SaleUid { get; set; }

	}

	public class PavoCreateReportResponse
	{
		public string ReportResult { get; set; }
	}
}
