/*
 * Drives a POS device through a separate local helper executable, launched with its device address
 * taken from gmp.xml. Each IPosConnector call becomes one text line written over a named pipe to
 * that helper, followed by a blocking read of one reply line. The request methods share one path:
 * PipeUtil builds the command prefix, an optional JSON payload is appended, the raw reply is
 * logged and parsed, and success means an OKAAY code. The pipe client, reader and writer are
 * shared state that Init sets up. Calls must not overlap, since each request takes the next line
 * read as its own reply.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Telbetra.Pos.BaseLibrary;
using Telbetra.Pos.BaseLibrary.Models;
using Telbetra.Pos.BaseLibrary.Utils;

namespace Telbetra.PosLibrary.Ingenico
{
    /// <summary>
    /// Implements IPosConnector by sending one text line per command over the "Telbetra-Ingenico"
    /// named pipe to a local helper process and reading one reply line back. Init must run first,
    /// because until then the reader and writer are null and every pipe command throws.
    /// </summary>
    public class IngenicoConnector : IPosConnector
    {
        /// <summary>
        /// One instance builds every outgoing command prefix and parses every reply line into its
        /// Command and Data parts.
        /// </summary>
        private PipeUtil _pipeUtil = new PipeUtil();
        private HspLogger _logger;
        /// <summary>
        /// Set by Init and disposed by Close. _reader and _writer below wrap this same stream, so
        /// disposing it leaves them pointing at a closed pipe until Init runs again.
        /// </summary>
        private NamedPipeClientStream _client;
        private StreamReader _reader;
        private StreamWriter _writer;

        public void Init(HspLogger logger, string appName = null, string appVersiyon = null)
        {
            _logger = logger;
            // An existing connected client is kept. A new pipe is opened only when there is none
            // or the old one has dropped, for example after the helper was restarted; the dropped
            // one is disposed first.
            if (_client == null || !_client.IsConnected)
            {
                _client?.Dispose();
                _client = new NamedPipeClientStream(".", "Telbetra-Ingenico", PipeDirection.InOut);
                // Waits up to 3 seconds for the helper to open its pipe, then throws
                // TimeoutException.
                _client.Connect(3000);
            }
            // The reader and writer are rebuilt on every Init call, even when the existing client
            // is kept, so they always wrap the current _client.
            _reader = new StreamReader(_client);
            // AutoFlush pushes each WriteLine onto the pipe at once. Without it the command could
            // stay in the writer's buffer, and the ReadLine that follows would wait for a reply
            // the helper never gets the chance to send.
            _writer = new StreamWriter(_client) { AutoFlush = true };
        }
        /// <summary>
        /// Writes the device address into gmp.xml before launching the helper, so the helper starts
        /// with it. This returns without waiting for the helper to open its pipe.
        /// </summary>
        public void StartIngenicoServer(string ip = null, string port = null)
        {
            // The address is written first because the helper is started afterwards and takes it
            // from gmp.xml. For example, StartIngenicoServer(null, "9100") leaves the file
            // untouched, because both values must be non-null.
            SetXmlIP(ip, port);
            // Blocks the calling thread for 3000 ms between updating the file and starting the
            // process. The caller still has to call Init afterwards to connect.
            Thread.Sleep(3000);
            Process proc = new Process();
            proc.StartInfo.CreateNoWindow = false;
            proc.StartInfo.UseShellExecute = false;
            // This is a relative name, resolved against the working directory, and so is gmp.xml.
            proc.StartInfo.FileName = @"Telbetra.Pos.Ingenico.exe";
            proc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            // The Process object is not kept. Close later finds the helper by its process name
            // instead.
            proc.Start();
        }
        private void SetXmlIP(string ip = null, string port = null)
        {
            if (ip != null && port != null)
            {
                string xmlpath = "gmp.xml";
                // If gmp.xml is missing in the working directory, nothing is written and no error
                // is raised. The helper then starts with whatever the file held before.
                if (File.Exists(xmlpath))
                {
                    var doc = new XmlDocument();
                    doc.Load(xmlpath);
                    // The leading // makes these XPath queries take the first IP and Port elements
                    // found under any INTERFACE element in the document, at any depth.
                    var nodeIP = doc.SelectSingleNode("//INTERFACE/IP");
                    var nodePort = doc.SelectSingleNode("//INTERFACE/Port");
                    if (nodeIP != null)
                    {
                        nodeIP.InnerText = ip;
                        nodePort.InnerText = port;
                    }
                    // The file is saved even when no IP node was found, rewriting it with its
                    // loaded content.
                    doc.Save(xmlpath);
                }
            }
        }
        public bool StartPair(string ip, int port, string serial)
        {
            // Pairing by address and serial is not offered here and always throws.
            // StartPair_Ingenico does its pairing over the pipe instead.
            throw new NotSupportedException();
        }
        public DocumentResponse CreateDocument(DocumentRequest model)
        {
            // The JSON payload is concatenated straight after the command prefix from GetCommand.
            // Whatever separates the two has to come from that prefix.
            var cmdw = _pipeUtil.GetCommand(IngenicoCommands.CDOCU) + model.ToJson();
            _writer.WriteLine(cmdw);
            // ReadLine blocks with no timeout until the helper writes a complete line, so a helper
            // that never answers stalls this call indefinitely.
            var cmdR = _reader.ReadLine();
            // The raw reply is logged before parsing, so replies that lead to a null result are
            // still recorded.
            _logger.LogInfo(cmdR);
            var command = _pipeUtil.ParseCommand(cmdR);
            // Any reply other than OKAAY yields null, so callers must treat null as a failed
            // document.
            if (command.Command == IngenicoCommands.OKAAY)
            {
                return command.Data.ParseJson<DocumentResponse>();
            }
            return null;
        }
        public BankList GetBankList()
        {
            var cmdw = _pipeUtil.GetCommand(IngenicoCommands.GEBNK);
            _writer.WriteLine(cmdw);
            var cmdR = _reader.ReadLine();
            _logger.LogInfo(cmdR);
            var command = _pipeUtil.ParseCommand(cmdR);
            if (command.Command == IngenicoCommands.OKAAY)
            {
                // The Data part of the reply is JSON, deserialized into the requested model.
                return command.Data.ParseJson<BankList>();
            }
            return null;
        }
        public OkcDepartmantList GetDepartments()
        {
            var cmdw = _pipeUtil.GetCommand(IngenicoCommands.GEDEP);
            _writer.WriteLine(cmdw);
            var cmdR = _reader.ReadLine();
            _logger.LogInfo(cmdR);
            var command = _pipeUtil.ParseCommand(cmdR);
            if (command.Command == IngenicoCommands.OKAAY)
            {
                return command.Data.ParseJson<OkcDepartmantList>();
            }
            return null;
        }

        public OkcTaxList GetTaxes()
        {
            var cmdw = _pipeUtil.GetCommand(IngenicoCommands.GETAX);
            _writer.WriteLine(cmdw);
            var cmdR = _reader.ReadLine();
            _logger.LogInfo(cmdR);
            var command = _pipeUtil.ParseCommand(cmdR);
            if (command.Command == IngenicoCommands.OKAAY)
            {
                return command.Data.ParseJson<OkcTaxList>();
            }
            return null;
        }
        public BankList GetYemekList()
        {
            var cmdw = _pipeUtil.GetCommand(IngenicoCommands.GEYMK);
            _writer.WriteLine(cmdw);
            var cmdR = _reader.ReadLine();
            _logger.LogInfo(cmdR);
            var command = _pipeUtil.ParseCommand(cmdR);
            if (command.Command == IngenicoCommands.OKAAY)
            {
                // The GEYMK reply is read into the same BankList shape that GetBankList uses.
                return command.Data.ParseJson<BankList>();
            }
            return null;
        }

        /// <summary>
        /// Returns true only when the helper replies OKAAY, and false for any other reply.
        /// The other bool commands below follow the same rule.
        /// </summary>
        public bool LastCopy()
        {
            var cmdw = _pipeUtil.GetCommand(IngenicoCommands.LSTCO);
            _writer.WriteLine(cmdw);
            var cmdR = _reader.ReadLine();
            _logger.LogInfo(cmdR);
            var command = _pipeUtil.ParseCommand(cmdR);
            if (command.Command == IngenicoCommands.OKAAY)
            {
                return true;
            }
            return false;

        }

        public bool LastFisCopy(OkcZFisBilgi model)
        {
            // The receipt details travel as a JSON payload after the LSTFC prefix. LastCopy, by
            // contrast, sends its prefix alone.
            var cmdw = _pipeUtil.GetCommand(IngenicoCommands.LSTFC) + model.ToJson();
            _writer.WriteLine(cmdw);
            var cmdR = _reader.ReadLine();
            _logger.LogInfo(cmdR);
            var command = _pipeUtil.ParseCommand(cmdR);
            if (command.Command == IngenicoCommands.OKAAY)
            {
                return true;
            }
            return false;
        }

        public bool LoadParams()
        {
            var cmdw = _pipeUtil.GetCommand(IngenicoCommands.LOADP);
            _writer.WriteLine(cmdw);
            var cmdR = _reader.ReadLine();
            _logger.LogInfo(cmdR);
            var command = _pipeUtil.ParseCommand(cmdR);
            if (command.Command == IngenicoCommands.OKAAY)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Ping does not check the connection itself. It throws like any other command when Init
        /// has not run or the pipe is broken, and returns false only when the helper answers with
        /// some other code.
        /// </summary>
        public bool Ping()
        {
            var cmdw = _pipeUtil.GetCommand(IngenicoCommands.PINGG);
            _writer.WriteLine(cmdw);
            var cmdR = _reader.ReadLine();
            _logger.LogInfo(cmdR);
            var command = _pipeUtil.ParseCommand(cmdR);
            if (command.Command == IngenicoCommands.OKAAY)
            {
                return true;
            }
            return false;
        }

        public bool SendEkuReport(OkcZFisBilgi model)
        {
            // The EKU, EKU summary, X and Z report methods below differ only in their command code
            // and all send the same OkcZFisBilgi model as JSON.
            var cmdw = _pipeUtil.GetCommand(IngenicoCommands.RPREK) + model.ToJson();
            _writer.WriteLine(cmdw);
            var cmdR = _reader.ReadLine();
            _logger.LogInfo(cmdR);
            var command = _pipeUtil.ParseCommand(cmdR);
            if (command.Command == IngenicoCommands.OKAAY)
            {
                return true;
            }
            return false;
        }

        public bool SendEkuOzetReport(OkcZFisBilgi model)
        {
            var cmdw = _pipeUtil.GetCommand(IngenicoCommands.RPREO) + model.ToJson();
            _writer.WriteLine(cmdw);
            var cmdR = _reader.ReadLine();
            _logger.LogInfo(cmdR);
            var command = _pipeUtil.ParseCommand(cmdR);
            if (command.Command == IngenicoCommands.OKAAY)
            {
                return true;
            }
            return false;
        }

        public bool SendXReport(OkcZFisBilgi model)
        {
            var cmdw = _pipeUtil.GetCommand(IngenicoCommands.RPRTX) + model.ToJson();
            _writer.WriteLine(cmdw);
            var cmdR = _reader.ReadLine();
            _logger.LogInfo(cmdR);
            var command = _pipeUtil.ParseCommand(cmdR);
            if (command.Command == IngenicoCommands.OKAAY)
            {
                return true;
            }
            return false;
        }

        public bool SendZReport(OkcZFisBilgi model)
        {
            var cmdw = _pipeUtil.GetCommand(IngenicoCommands.RPRTZ) + model.ToJson();
            _writer.WriteLine(cmdw);
            var cmdR = _reader.ReadLine();
            _logger.LogInfo(cmdR);
            var command = _pipeUtil.ParseCommand(cmdR);
            if (command.Command == IngenicoCommands.OKAAY)
            {
                return true;
            }
            return false;
        }

        public bool SetDepartments(OkcDepartmantList model)
        {
            // The whole department list is sent as one JSON payload in a single line, with one
            // OKAAY or non-OKAAY answer for the batch.
            var cmdw = _pipeUtil.GetCommand(IngenicoCommands.SEDEP) + model.ToJson();
            _writer.WriteLine(cmdw);
            var cmdR = _reader.ReadLine();
            _logger.LogInfo(cmdR);
            var command = _pipeUtil.ParseCommand(cmdR);
            if (command.Command == IngenicoCommands.OKAAY)
            {
                return true;
            }
            return false;
        }

        public bool SetTaxes(OkcTaxList model)
        {
            // Always throws, even though GetTaxes can read the taxes over the pipe.
            throw new NotSupportedException();
        }

        public bool StartPair_Ingenico()
        {
            // START carries no payload. The helper pairs using the address it read from gmp.xml at
            // launch.
            var cmdw = _pipeUtil.GetCommand(IngenicoCommands.START);
            _writer.WriteLine(cmdw);
            var cmdR = _reader.ReadLine();
            _logger.LogInfo(cmdR);
            var command = _pipeUtil.ParseCommand(cmdR);
            if (command.Command == IngenicoCommands.OKAAY)
            {
                return true;
            }
            return false;
        }

        public bool UploadLogo()
        {
            // A modal Windows Forms dialog is opened from inside the connector, so the calling
            // thread must be an STA thread able to show UI.
            var fileDialog = new OpenFileDialog();
            fileDialog.Filter = "Bitmap Files (*.bmp)|*.bmp";
            fileDialog.FilterIndex = 2;
            fileDialog.RestoreDirectory = true;
            // With CheckFileExists off, a typed name for a file that does not exist is accepted
            // and sent to the helper unchanged.
            fileDialog.CheckFileExists = false;
            fileDialog.Title = "Bitmap Dosyası Seçiniz..";
            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                // The full path and the bare file name are both sent, taken from the same dialog
                // selection.
                OkcFileUpload model = new OkcFileUpload()
                {
                    FilePath = fileDialog.FileName,
                    FileName = Path.GetFileName(fileDialog.FileName)
                };
                var cmdw = _pipeUtil.GetCommand(IngenicoCommands.UPFLE) + model.ToJson();
                _writer.WriteLine(cmdw);
                var cmdR = _reader.ReadLine();
                _logger.LogInfo(cmdR);
                var command = _pipeUtil.ParseCommand(cmdR);
                if (command.Command == IngenicoCommands.OKAAY)
                {
                    return true;
                }
                return false;

            }
            // Reached when the dialog is cancelled or closed. The result is false and nothing is
            // written to the pipe.
            return false;
        }

        public bool VoidDocument()
        {
            var cmdw = _pipeUtil.GetCommand(IngenicoCommands.VOIDA);
            _writer.WriteLine(cmdw);
            var cmdR = _reader.ReadLine();
            _logger.LogInfo(cmdR);
            var command = _pipeUtil.ParseCommand(cmdR);
            if (command.Command == IngenicoCommands.OKAAY)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Shuts down both ends: the pipe client is disposed, then the helper process is looked up
        /// by name and killed.
        /// </summary>
        public bool Close()
        {
            bool isCloseIngenicoServe = false;
            // Only the client is disposed. _reader and _writer still reference it, so any further
            // command needs Init first.
            _client?.Dispose();
            // ProcessName has no .exe extension, so it matches the name used to start the helper.
            // Only the first match is killed, and the using block disposes every Process object
            // examined, whether it matched or not.
            foreach (var item in Process.GetProcesses())
            {
                using (item)
                {
                    if (item.ProcessName == "Telbetra.Pos.Ingenico")
                    {
                        isCloseIngenicoServe = true;
                        item.Kill();
                        break;
                    }
                }
            }
            // Returns true whether or not a helper process was found and killed.
            return true;
        }

        public bool OpenDrawer()
        {
            var cmdw = _pipeUtil.GetCommand(IngenicoCommands.ODRAW);
            _writer.WriteLine(cmdw);
            var cmdR = _reader.ReadLine();
            _logger.LogInfo(cmdR);
            var command = _pipeUtil.ParseCommand(cmdR);
            if (command.Command == IngenicoCommands.OKAAY)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Not offered by this connector. It always throws NotSupportedException, as SendEndOfDay
        /// below does.
        /// </summary>
        public bool Reboot()
        {
            throw new NotSupportedException();
        }

        public bool SendEndOfDay()
        {
            throw new NotSupportedException();
        }
    }
}
