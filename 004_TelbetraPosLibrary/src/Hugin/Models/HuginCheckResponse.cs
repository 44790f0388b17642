/*
 * Adds the library's StatusCode enum to the base integer status fields.
 */
using Hugin.POS.CompactPrinter.FP300.Server;

namespace Telbetra.PosLibrary.Hugin.Models
{
    public class HuginCheckResponse : HuginResponse
    {
        public StatusCode EnumStatusCode { get; set; }
    }
}
