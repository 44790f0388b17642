/*
 * Response shape whose client and terminal ids are read live from the loaded configuration.
 */
using Zensaro.Kiosk.Utils;

namespace Zensaro.Kiosk.Models.RetailPosModels
{
	public class RetailPosResponse
	{
		/// <summary>
		/// Parses the configured id on every read; a null or non-numeric Id throws.
		/// </summary>
		public int TerminalId => int.Parse(GlobalSettings.Config.Terminal.Id);

		public int ClientId => GlobalSettings.Config.Api.ClientId;

		public bool Status { get; set; }

		public string ResponseData { get; set; }

		public string ErrorCode { get; set; }

		public string ErrorMessage { get; set; }

		public string ReportType { get; set; }

		public string Method { get; set; }

		public string TraceId { get; set; }
	}
}
