/*
 * Pairs with the inPos device by opening one TCP connection in StartPair, then runs every
 * supported call as a single blocking exchange on it through Send. Send frames the command with
 * PipeUtil, logs the raw reply and parses it back into a command and its data. The client, reader
 * and writer are shared state: StartPair must succeed before any other call, and a failed pairing
 * or Close drops the client. Request and result models travel as JSON in the data part. Only
 * documents, departments and X and Z reports are supported; every other member throws
 * NotSupportedException.
 */
using System;
using System.IO;
using System.Net.Sockets;
using Telbetra.Pos.BaseLibrary;
using Telbetra.Pos.BaseLibrary.Models;
using Telbetra.Pos.BaseLibrary.Utils;

namespace Telbetra.PosLibrary.Inpos
{
    /// <summary>
    /// Implements IPosConnector for the inPos device over TCP, speaking the same command lines as
    /// IngenicoConnector does over its pipe: one request line, one reply line, OKAAY for success.
    /// Ping is the connection test: false before pairing and after Close.
    /// </summary>
    public class InposConnector : IPosConnector
    {
        private PipeUtil _pipeUtil = new PipeUtil();
        private HspLogger _logger;
        private TcpClient _client;
        private StreamReader _reader;
        private StreamWriter _writer;

        public void Init(HspLogger logger, string appName = null, string appVersiyon = null)
        {
            _logger = logger;
        }

        /// <summary>
        /// Needs the reader and writer that StartPair sets. It blocks until exactly one reply line
        /// arrives; a null from ReadLine means the stream ended and becomes an IOException, which
        /// SendOk and the document and report calls pass on to their callers.
        /// </summary>
        private (IngenicoCommands Command, string Data) Send(IngenicoCommands cmd, string data = "")
        {
            _writer.WriteLine(_pipeUtil.GetCommand(cmd) + data);
            var cmdR = _reader.ReadLine() ?? throw new IOException("inPos bağlantısı kapandı.");
            _logger.LogInfo(cmdR);
            return _pipeUtil.ParseCommand(cmdR);
        }

        /// <summary>
        /// Any reply command other than OKAAY, an error reply included, gives false, and the reply
        /// data is dropped.
        /// </summary>
        private bool SendOk(IngenicoCommands cmd, string data = "")
        {
            return Send(cmd, data).Command == IngenicoCommands.OKAAY;
        }

        /// <summary>
        /// Connects and sends the serial number; the device answers OKAAY only for its own.
        /// </summary>
        public bool StartPair(string ip, int port, string serial)
        {
            try
            {
                // Close first so that pairing again never leaves an earlier connection open.
                Close();
                _client = new TcpClient();
                _client.Connect(ip, port);
                _reader = new StreamReader(_client.GetStream());
                // AutoFlush puts each command line on the wire at once, which Send needs because
                // it waits for the reply right after writing.
                _writer = new StreamWriter(_client.GetStream()) { AutoFlush = true };
                if (SendOk(IngenicoCommands.START, serial))
                    return true;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "inPos eşleşme hatası.");
            }
            // Reached both on a refused serial and on any exception, so a failed pairing never
            // leaves a client for Ping to find.
            Close();
            return false;
        }

        /// <summary>
        /// Returns false without any I/O when there is no client. Otherwise any exception, such as
        /// the IOException from a closed stream, is logged and reported as false, and the
        /// connection is kept as it is.
        /// </summary>
        public bool Ping()
        {
            if (_client == null)
                return false;
            try
            {
                return SendOk(IngenicoCommands.PINGG);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "inPos ping hatası.");
                return false;
            }
        }

        public bool Close()
        {
            // Closing the TcpClient also disposes its network stream, so the old reader and writer
            // stop working; the result is true even when nothing was open.
            _client?.Close();
            _client = null;
            return true;
        }

        public DocumentResponse CreateDocument(DocumentRequest model)
        {
            // An OKAAY reply carries the DocumentResponse as JSON. Any other reply becomes a
            // failed response that keeps the request's DocumentId and uses the reply data as
            // ErrorMsg.
            var command = Send(IngenicoCommands.CDOCU, model.ToJson());
            if (command.Command == IngenicoCommands.OKAAY)
                return command.Data.ParseJson<DocumentResponse>();
            return new DocumentResponse { DocumentId = model.DocumentId, Success = false, ErrorMsg = command.Data };
        }

        public bool SetDepartments(OkcDepartmantList model)
        {
            return SendOk(IngenicoCommands.SEDEP, model.ToJson());
        }

        public bool SendZReport(OkcZFisBilgi model)
        {
            // A null model is sent as an empty OkcZFisBilgi, so the device always receives a JSON
            // object.
            return SendOk(IngenicoCommands.RPRTZ, (model ?? new OkcZFisBilgi()).ToJson());
        }

        public bool SendXReport(OkcZFisBilgi model)
        {
            return SendOk(IngenicoCommands.RPRTX, (model ?? new OkcZFisBilgi()).ToJson());
        }

        /// <summary>
        /// These throw instead of returning false, so a caller gets an exception rather than a
        /// failure result for operations this connector does not carry.
        /// </summary>
        public BankList GetBankList() => throw new NotSupportedException();
        public OkcDepartmantList GetDepartments() => throw new NotSupportedException();
        public OkcTaxList GetTaxes() => throw new NotSupportedException();
        public BankList GetYemekList() => throw new NotSupportedException();
        public bool LastCopy() => throw new NotSupportedException();
        public bool LastFisCopy(OkcZFisBilgi model) => throw new NotSupportedException();
        public bool LoadParams() => throw new NotSupportedException();
        public bool OpenDrawer() => throw new NotSupportedException();
        public bool SendEndOfDay() => throw new NotSupportedException();
        public bool SendEkuReport(OkcZFisBilgi model) => throw new NotSupportedException();
        public bool SendEkuOzetReport(OkcZFisBilgi model) => throw new NotSupportedException();
        public bool SetTaxes(OkcTaxList model) => throw new NotSupportedException();
        public void StartIngenicoServer(string ip = null, string port = null) => throw new NotSupportedException();
        public bool StartPair_Ingenico() => throw new NotSupportedException();
        public bool UploadLogo() => throw new NotSupportedException();
        public bool VoidDocument() => throw new NotSupportedException();
        public bool Reboot() => throw new NotSupportedException();
    }
}
