namespace Zensaro.Kiosk.ApiClients.PovaModels
{
	public class PavoAllowedPaymentMediator
	{
		public int Mediator { get; set; }
	}
}
