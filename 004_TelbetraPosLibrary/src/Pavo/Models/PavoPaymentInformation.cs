/*
 * Holds one payment's mediator code, amount, currency code and exchange rate.
 */
namespace Telbetra.PosLibrary.Pavo.Models
{
	public class PavoPaymentInformation
	{
		public int Mediator { get; set; }

		public decimal Amount { get; set; }

		public string CurrencyCode { get; set; }

		public decimal ExchangeRate { get; set; }
	}
}
