namespace Zensaro.Kiosk.ApiClients.PovaModels
{
	public class PavoPaymentInformation
	{
		public int Mediator { get; set; }

		public decimal Amount { get; set; }

		public string CurrencyCode { get; set; }

		public decimal ExchangeRate { get; set; }
	}
}
