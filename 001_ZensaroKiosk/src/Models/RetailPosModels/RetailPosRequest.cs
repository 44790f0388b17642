/*
 * Plain data holder for a request's ids, payload, report type and trace id.
 */
namespace Zensaro.Kiosk.Models.RetailPosModels
{
	public class RetailPosRequest
	{
		public int ClientId { get; set; }

		public int TerminalId { get; set; }

		public string Data { get; set; }

		public string ReportType { get; set; }

		public string TraceId { get; set; }
	}
}
