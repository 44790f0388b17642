/*
 * Describes one sale line: its name, unit, tax group and barcode codes, decimal quantity and price
 * amounts, reserved text and an optional price effect.
 */
namespace Telbetra.PosLibrary.Pavo.Models
{
	public class PavoAddedSaleItem
	{
		public string Name { get; set; }

		public bool IsGeneric { get; set; }

		public string UnitCode { get; set; }

		public string TaxGroupCode { get; set; }

		public string Barcode { get; set; }

		public decimal ItemQuantity { get; set; }

		public decimal UnitPriceAmount { get; set; }

		public decimal GrossPriceAmount { get; set; }

		public decimal TotalPriceAmount { get; set; }

		public string ReservedText { get; set; }

		public PavoPriceEffect PriceEffect { get; set; }
	}
}
