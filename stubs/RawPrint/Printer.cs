// Stand-in for the RawPrint library (not served): hands raw bytes to the system print queue of the
// given name through CUPS' lp, which sends them unfiltered.
using System;
using System.Diagnostics;
using System.IO;

namespace RawPrint
{
    public class Printer
    {
        public void PrintRawStream(string printer, Stream stream, string documentName)
        {
            var lp = Process.Start(new ProcessStartInfo("lp", $"-d \"{printer}\" -t \"{documentName}\" -o raw")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardError = true
            });
            stream.CopyTo(lp.StandardInput.BaseStream);
            lp.StandardInput.Close();
            var error = lp.StandardError.ReadToEnd();
            lp.WaitForExit();
            if (lp.ExitCode != 0)
                throw new IOException("Yazdırılamadı: " + error.Trim());
        }
    }
}
