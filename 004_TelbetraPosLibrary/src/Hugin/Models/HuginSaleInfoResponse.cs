/*
 * Describes one document by its number, Z number, type, date and time, all held as strings.
 */
namespace Telbetra.PosLibrary.Hugin.Models
{
    public class HuginSaleInfoResponse : HuginResponse
    {
        public string DocNo { get; set; }
        public string ZNo { get; set; }
        public string DocType { get; set; }
        public string Date { get; set; }
        public string Time { get; set; }
    }
}
