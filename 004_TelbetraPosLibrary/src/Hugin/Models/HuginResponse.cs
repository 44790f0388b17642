/*
 * Base result extended by the other response models: a success flag, integer status and error
 * codes, and their messages.
 */
namespace Telbetra.PosLibrary.Hugin.Models
{
    public class HuginResponse {

        public bool Success { get; set; }
        public int StatusCode { get; set; }
        public int  ErrorCode { get; set; }
        public string StatusMessage { get; set; }
        public string ErrorMessage { get; set; }
    }
}
