/*
 * Adds only the document number, held as a string.
 */
namespace Telbetra.PosLibrary.Hugin.Models
{
    public class HuginStartResponse : HuginResponse
    {
        public string DocNo { get; set; }
    }
}
