using System;

namespace Zensaro.Kiosk.ApiClients.PovaModels
{
	public class PavoTransactionHandle
	{
		public string SerialNumber { get; set; }

		public DateTime TransactionDate { get; set; }

		public long TransactionSequence { get; set; }

		public string Fingerprint { get; set; }
	}
}
