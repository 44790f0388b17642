/*
 * Holds a price effect's type code with an optional rate and amount.
 */
namespace Telbetra.PosLibrary.Pavo.Models
{
	public class PavoPriceEffect
	{
		public int Type { get; set; }

		public decimal? Rate { get; set; }

		public decimal? Amount { get; set; }
	}
}
