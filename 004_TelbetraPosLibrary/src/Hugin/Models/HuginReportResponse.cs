/*
 * Adds a report's text and its document number, both held as strings.
 */
namespace Telbetra.PosLibrary.Hugin.Models
{
    public class HuginReportResponse : HuginResponse
    {
        public string DocNo { get; set; }
        public string Report { get; set; }
    }
}
