using System;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Text.RegularExpressions;
using System.Threading;
using Telbetra.Pos.BaseLibrary;

namespace Telbetra.PosLibrary.Scales
{
    /// <summary>
    /// Reads a serial scale's lines, keeps the last weight in CurrentWeight and raises
    /// WeightUpdated with it: "ST,GS,+001.250kg" gives "1.250". With raw lines on (Connect's second
    /// argument) every line read is also handed on through RawLine.
    /// </summary>
    public class ScaleConnector
    {
        private static readonly Regex Number = new Regex(@"[+-]?\d+(?:[.,]\d+)?");
        private readonly HspLogger _logger;
        private SerialPort _port;
        private Stream _stream;

        public event Action<string> WeightUpdated;
        public event Action<string> RawLine;

        public string CurrentWeight { get; private set; }
        public bool IsConnected => _stream != null;
        public bool LogRawLines { get; set; }
        public bool UsingRaw { get; private set; }

        public ScaleConnector(HspLogger logger)
        {
            _logger = logger ?? new HspLogger(null);
        }

        public bool Connect(string portName, bool useRaw)
        {
            Disconnect();
            try
            {
                _port = new SerialPort(portName, 9600, Parity.None, 8, StopBits.One) { ReadTimeout = 500 };
                try
                {
                    _port.Open();
                    _stream = _port.BaseStream;
                }
                catch (IOException) when (File.Exists(portName))
                {
                    // A virtual port (a pty) has no modem lines to set, so it is read as a plain
                    // character device.
                    _port = null;
                    _stream = new FileStream(portName, FileMode.Open, FileAccess.Read);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Terazi portu açılamadı: " + portName);
                _port = null;
                return false;
            }
            UsingRaw = useRaw;
            var stream = _stream;
            new Thread(() => ReadLines(stream)) { IsBackground = true }.Start();
            return true;
        }

        private void ReadLines(Stream stream)
        {
            var reader = new StreamReader(stream);
            while (_stream == stream)
            {
                string line;
                try
                {
                    line = reader.ReadLine()?.Trim();
                }
                catch (TimeoutException)
                {
                    continue;
                }
                catch (Exception ex) when (ex is IOException || ex is ObjectDisposedException || ex is InvalidOperationException)
                {
                    break;
                }
                if (line == null || _stream != stream)
                    break;
                if (LogRawLines)
                    _logger.LogInfo("Terazi: " + line);
                if (UsingRaw)
                    RawLine?.Invoke(line);
                var weight = ParseWeight(line);
                if (weight != null)
                {
                    CurrentWeight = weight;
                    WeightUpdated?.Invoke(weight);
                }
            }
        }

        /// <summary>
        /// The last number on the line, with three decimals, or null when the line has none.
        /// </summary>
        private static string ParseWeight(string line)
        {
            var matches = Number.Matches(line);
            if (matches.Count == 0)
                return null;
            var value = decimal.Parse(matches[matches.Count - 1].Value.Replace(',', '.'), CultureInfo.InvariantCulture);
            return value.ToString("0.000", CultureInfo.InvariantCulture);
        }

        public void Disconnect()
        {
            var stream = _stream;
            _stream = null;
            stream?.Close();
            _port?.Close();
            _port = null;
        }
    }
}
