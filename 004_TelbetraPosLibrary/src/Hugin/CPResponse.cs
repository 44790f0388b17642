using System;
using Hugin.POS.CompactPrinter.FP300.Server;
using Telbetra.PosLibrary.Hugin.Models;

namespace Telbetra.PosLibrary.Hugin
{
    /// <summary>
    /// Reads one printer reply, "errorCode|statusCode|errorMessage|param1|param2|...": the codes
    /// and message fill the response fields, and GetNextParam hands out the parameters in order,
    /// null once they run out.
    /// </summary>
    public class CPResponse : HuginCheckResponse
    {
        private readonly string[] _parts;
        private int _next = 3;

        public CPResponse(string reply)
        {
            _parts = (reply ?? "").Split('|');
            ErrorCode = int.TryParse(_parts[0], out int error) ? error : -1;
            StatusCode = _parts.Length > 1 && int.TryParse(_parts[1], out int status) ? status : -1;
            EnumStatusCode = (StatusCode)StatusCode;
            ErrorMessage = _parts.Length > 2 ? _parts[2] : "Geçersiz yanıt";
            StatusMessage = EnumStatusCode.ToString();
            Success = ErrorCode == 0;
        }

        public string GetNextParam()
        {
            return _next < _parts.Length ? _parts[_next++] : null;
        }
    }
}
