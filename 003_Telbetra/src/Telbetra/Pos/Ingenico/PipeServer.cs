/*
 * Runs a blocking request-reply loop over a named pipe. The constructor waits for a client;
 * Execute then reads one line at a time, parses it into a command and optional data with PipeUtil,
 * calls the matching connector method, and answers with one line through SendSuccess or
 * SendErrorMsg. The reader, writer and connector are created once and shared by every request, so
 * requests are handled strictly one after another on the calling thread. Execute ends when the
 * token is cancelled or the client disconnects, then disposes the pipe, after which the instance
 * cannot serve again.
 */
using System.IO;
using System.Threading;
using Telbetra.Pos.BaseLibrary.Models;
using Telbetra.Pos.BaseLibrary.Utils;
using System.IO.Pipes;
using Telbetra.Pos.BaseLibrary;

namespace Telbetra.Pos.Ingenico
{
    /// <summary>
    /// Serves one client over the named pipe "Telbetra-Ingenico". Each request is one text line, and
    /// each handled request gets one reply line that starts with the OKAAY or ERROR command
    /// prefix.
    /// </summary>
    public class PipeServer
    {
        private readonly HspLogger _logger;
        private readonly PipeUtil _pipeUtil = new PipeUtil();
        /// <summary>
        /// Created and connected in the constructor and disposed at the end of Execute; the reader
        /// and writer wrap this same stream, so they stop working once it is disposed.
        /// </summary>
        private readonly NamedPipeServerStream _server;
        private readonly StreamReader _reader;
        private readonly StreamWriter _writer;
        private readonly IngenicoClient _connector;

        public PipeServer(HspLogger logger)
        {
            _logger = logger;
            _connector = new IngenicoClient(logger);
            // InOut lets one stream carry both requests and replies, which the single reader and
            // writer below share.
            _server = new NamedPipeServerStream("Telbetra-Ingenico", PipeDirection.InOut);
            // Blocks the constructing thread until a client connects, so the constructor does not
            // return before then, and the reader and writer are only built on an already connected
            // stream.
            _server.WaitForConnection();
            _reader = new StreamReader(_server);
            // AutoFlush pushes each WriteLine to the client at once, so a reply is never left in a
            // buffer while the loop goes back to waiting on ReadLine.
            _writer = new StreamWriter(_server) { AutoFlush = true };
        }

        private void SendSuccess(object data = null)
        {
            // Starts empty so that a call without data sends the bare success prefix; with data,
            // the JSON is appended right after the prefix with no separator, all in one line.
            var json = "";
            if (data != null)
            {
                json = data.ToJson();
            }

            _writer.WriteLine(_pipeUtil.GetCommand(IngenicoCommands.OKAAY) + json);
        }

        private void SendErrorMsg(string err = null)
        {
            // The message is replaced by a fixed default whenever IsEmpty reports it empty; every
            // no-argument call below passes the null default to that check, so callers only name a
            // message for the empty-data case.
            if (err.IsEmpty()) err = "Bağlantı hatası.";
            _writer.WriteLine(_pipeUtil.GetCommand(IngenicoCommands.ERROR) + err);
        }

        public void Execute(CancellationToken stoppingToken)
        {
            // Cancellation is checked only before each read, and ReadLine blocks, so a cancel that
            // arrives while waiting is seen only after the next line arrives or the client
            // disconnects.
            while (!stoppingToken.IsCancellationRequested)
            {
                var msg = _reader.ReadLine();
                // A null read means the client has gone, so the server stops.
                if (msg == null) break;
                _logger.LogInfo("COMMAND: " + msg);
                // The parsed command selects a case; a command that matches no case gets no reply
                // line at all, and the loop goes on to read the next one.
                var command = _pipeUtil.ParseCommand(msg);
                switch (command.Command)
                {
                    // For the four lookup commands (GEBNK, GEDEP, GETAX, GEYMK), a non-null result
                    // is sent as JSON and null is answered with the default error. A break inside
                    // a case leaves only the switch, not the while loop, so the server goes on to
                    // the next request.
                    case IngenicoCommands.GEBNK:
                                var banks = _connector.GetBankList();
                                if (banks != null)
                                {
                                    SendSuccess(banks);
                                    break;
                                }

                                SendErrorMsg();
                            break;

                            case IngenicoCommands.GEDEP:
                                var dep = _connector.GetDepartments();
                                if (dep != null)
                                {
                                    SendSuccess(dep);
                                    break;
                                }

                                SendErrorMsg();
                            break;

                            case IngenicoCommands.GETAX:
                                var taxes = _connector.GetTaxes();
                                if (taxes != null)
                                {
                                    SendSuccess(taxes);
                                    break;
                                }

                                SendErrorMsg();
                            break;

                            case IngenicoCommands.GEYMK:
                                var yemek = _connector.GetYemekList();
                                if (yemek != null)
                                {
                                    SendSuccess(yemek);
                                    break;
                                }

                                SendErrorMsg();
                            break;

                    case IngenicoCommands.LOADP:
                        // Commands without data call the connector straight away and map its bool
                        // to success or the default error; any data sent with them is not read.
                        if (_connector.SendFunction(OkcReportTypes.LOAD_PARAMETERS))
                        {
                            SendSuccess();
                            break;
                        }
                        else
                        {
                            SendErrorMsg();
                        }

                        break;

                    case IngenicoCommands.RPREK:
                        // Commands that need a model first reject empty data with a fixed error,
                        // then parse the JSON into OkcZFisBilgi and pass it to SendFunction with
                        // the report type; a false return gives the default error. LSTFC, RPREO,
                        // RPRTX and RPRTZ follow the same steps with a different report type.
                        if (!command.Data.IsEmpty())
                        {
                            var req = command.Data.ParseJson<OkcZFisBilgi>();
                            if (_connector.SendFunction(OkcReportTypes.EKU, req))
                            {
                                SendSuccess();
                                break;
                            }
                            else
                            {
                                SendErrorMsg();
                            }
                        }
                        else
                        {
                            SendErrorMsg("Geçersiz model.");
                        }

                        break;

                    case IngenicoCommands.LSTCO:
                        if (_connector.SendFunction(OkcReportTypes.LAST_COPY))
                        {
                            SendSuccess();
                            break;
                        }
                        else
                        {
                            SendErrorMsg();
                        }

                        break;

                    case IngenicoCommands.PINGG:
                        if (_connector.Ping())
                        {
                            SendSuccess();
                            break;
                        }
                        else
                        {
                            SendErrorMsg();
                        }

                        break;

                    case IngenicoCommands.LSTFC:
                        if (!command.Data.IsEmpty())
                        {
                            var req = command.Data.ParseJson<OkcZFisBilgi>();
                            if (_connector.SendFunction(OkcReportTypes.LAST_FIS_COPY, req))
                            {
                                SendSuccess();
                                break;
                            }
                            else
                            {
                                SendErrorMsg();
                            }
                        }
                        else
                        {
                            SendErrorMsg("Geçersiz model.");
                        }

                        break;

                    case IngenicoCommands.RPREO:
                        if (!command.Data.IsEmpty())
                        {
                            var req = command.Data.ParseJson<OkcZFisBilgi>();
                            if (_connector.SendFunction(OkcReportTypes.EKU_OZET, req))
                            {
                                SendSuccess();
                                break;
                            }
                            else
                            {
                                SendErrorMsg();
                            }
                        }
                        else
                        {
                            SendErrorMsg("Geçersiz model.");
                        }

                        break;

                    case IngenicoCommands.RPRTX:
                        if (!command.Data.IsEmpty())
                        {
                            var req = command.Data.ParseJson<OkcZFisBilgi>();
                            if (_connector.SendFunction(OkcReportTypes.X_REPORT, req))
                            {
                                SendSuccess();
                                break;
                            }
                            else
                            {
                                SendErrorMsg();
                            }
                        }
                        else
                        {
                            SendErrorMsg("Geçersiz model.");
                        }
                        break;

                    case IngenicoCommands.RPRTZ:
                        if (!command.Data.IsEmpty())
                        {
                            var req = command.Data.ParseJson<OkcZFisBilgi>();
                            if (_connector.SendFunction(OkcReportTypes.Z_REPORT, req))
                            {
                                SendSuccess();
                                break;
                            }
                            else
                            {
                                SendErrorMsg();
                            }
                        }
                        else
                        {
                            SendErrorMsg("Geçersiz model.");
                        }

                        break;

                                        case IngenicoCommands.SEDEP:
                        if (!command.Data.IsEmpty())
                        {
                            // SEDEP parses its data into OkcDepartmantList and passes it to
                            // SetDepartments rather than SendFunction; the success reply still
                            // carries no data.
                            var deps = command.Data.ParseJson<OkcDepartmantList>();
                            if (_connector.SetDepartments(deps))
                            {
                                SendSuccess();
                                break;
                            }
                            else
                            {
                                SendErrorMsg();
                            }
                        }
                        else
                        {
                            SendErrorMsg("Geçersiz model.");
                        }

                        break;

                    case IngenicoCommands.START:
                        if (_connector.StartPair())
                        {
                            SendSuccess();
                            break;
                        }
                        else
                        {
                            SendErrorMsg();
                        }

                        break;

                    case IngenicoCommands.UPFLE:
                        if (!command.Data.IsEmpty())
                        {
                            // UPFLE parses its data as OkcFileUpload for UploadLogo; its replies
                            // for empty data and for a false result match those of the other model
                            // commands.
                            var req = command.Data.ParseJson<OkcFileUpload>();
                            if (_connector.UploadLogo(req))
                            {
                                SendSuccess();
                                break;
                            }
                            else
                            {
                                SendErrorMsg();
                            }
                        }
                        else
                        {
                            SendErrorMsg("Geçersiz model.");
                        }

                        break;

                    // VOIDA is served by VoidAll with a null argument rather than through
                    // SendFunction.
                    case IngenicoCommands.VOIDA:
                        if (_connector.VoidAll(null))
                        {
                            SendSuccess();
                            break;
                        }
                        else
                        {
                            SendErrorMsg();
                        }

                        break;

                    case IngenicoCommands.ODRAW:
                        if (_connector.OpenDrawer())
                        {
                            SendSuccess();
                            break;
                        }
                        else
                        {
                            SendErrorMsg();
                        }

                        break;
                        case IngenicoCommands.CDOCU:
                            if (!command.Data.IsEmpty())
                            {
                                // CDOCU is the only data-taking command whose success reply
                                // carries data: the object returned by CreateDocumentBulk is sent
                                // as JSON, and a null result gives the default error.
                                var req = command.Data.ParseJson<DocumentRequest>();
                                var res = _connector.CreateDocumentBulk(req);
                                if (res != null)
                                {
                                    SendSuccess(res);
                                    break;
                                }
                                else
                                {
                                    SendErrorMsg();
                                }
                            }
                            else
                            {
                                SendErrorMsg("Geçersiz model.");
                            }

                            break;
                }
            }
            // Reached on cancellation or disconnect. Disposing closes the pipe for the client, and
            // since only the constructor waits for a connection, serving another client needs a
            // new PipeServer.
            _server.Dispose();
        }
    }
}
