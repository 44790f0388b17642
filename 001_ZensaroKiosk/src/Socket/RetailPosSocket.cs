/*
 * Connects the kiosk to a SignalR hub and routes hub messages to local devices: ping, X/Z reports
 * and payments go to the POS connector chosen by the configured WorkId, raw print jobs go to the
 * printer, and scale readings are forwarded to the hub. Each outcome goes back to the hub as a
 * RetailPosResponse that carries the request's TraceId. Init must run after construction; it
 * builds the shared connection in SocketStore.RetailPos, which every send path here reads. Payment
 * results that still cannot be delivered after retries are written as JSON files in a pending
 * folder. ResendPendingResponses replays and deletes those files at startup, after each reconnect,
 * or on manual request.
 */
using Zensaro.Kiosk.Models.RetailPosModels;
using Zensaro.Kiosk.Utils;
using Microsoft.AspNetCore.SignalR.Client;
using Newtonsoft.Json;
using RawPrint;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using System.Windows.Forms;
using Telbetra.Pos.BaseLibrary;
using Telbetra.Pos.BaseLibrary.Models;
using Telbetra.Pos.BaseLibrary.Utils;

namespace Zensaro.Kiosk.Socket
{
    public class RetailPosSocket
    {
        private HspLogger hspLogger;
        /// <summary>
        /// Set by StartScaleSending and cleared by CloseScaleSending. The WeightUpdated handler
        /// checks it on every reading, so weight flows only between those two hub calls, and
        /// nothing is sent before the hub first asks.
        /// </summary>
        private bool _shouldSendWeight = false;
        /// <summary>
        /// Absolute path of the pending folder under the application base directory. It is fixed at
        /// construction, so every save, load and delete uses the same folder whatever the current
        /// working directory is.
        /// </summary>
        private readonly string _pendingDir;

        public RetailPosSocket(HspLogger hsplog)
        {
            hspLogger = hsplog;
            _pendingDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "pending");
            // The folder is created up front so the first save finds it; SavePendingResponse
            // checks again in case the folder is removed while the app runs.
            EnsurePendingDirectoryExists();
            hspLogger.LogInfo("Pending directory initialized: " + _pendingDir);
            // Counting fully reads and deserializes every pending file, so files that fail to
            // parse are logged and left out of this number.
            int pendingCount = GetPendingCount();
            if (pendingCount > 0)
            {
                hspLogger.LogInfo($"Found {pendingCount} pending transaction(s) at startup");
            }
        }

        // Dosya adını yalnızca son bileşeniyle pending klasörü altına yerleştirir
        private string GetPendingFilePath(string fileName)
        {
            // For example, a TraceId "a/b" gives "a/b.json", which becomes "b.json" in the pending
            // folder. Save and resend both build the name this way, so they still agree on the
            // file.
            return Path.Combine(_pendingDir, Path.GetFileName(fileName));
        }

        private void EnsurePendingDirectoryExists()
        {
            if (!Directory.Exists(_pendingDir))
            {
                Directory.CreateDirectory(_pendingDir);
            }
        }

        public void Init(NotifyIcon trayIcon)
        {
            try
            {
                // The client id and terminal id from configuration go into the query string
                // unescaped, so the hub sees which kiosk is connecting.
                var url = $"{GlobalSettings.Config.Api.SocketUrl}/retail-pos-hub?clientId={GlobalSettings.Config.Api.ClientId}&terminalId={GlobalSettings.Config.Terminal.Id}";

                hspLogger.LogInfo("Connection start to " + url);

                SocketStore.RetailPos = new HubConnectionBuilder()
                                        .WithUrl(url, options =>
                                        {
                                            // The callback is set only on handlers that are an
                                            // HttpClientHandler. It accepts the server certificate
                                            // only when no SSL policy errors were reported.
                                            options.HttpMessageHandlerFactory = handler =>
                                            {
                                                if (handler is HttpClientHandler httpClientHandler)
                                                {
                                                    httpClientHandler.ServerCertificateCustomValidationCallback =
                                                        (message, cert, chain, errors) => errors == SslPolicyErrors.None;
                                                }
                                                return handler;
                                            };
                                            // The token is fetched through GlobalSettings each
                                            // time the client asks for one, rather than being
                                            // fixed once at build time.
                                            options.AccessTokenProvider = async () =>
                                            {
                                                return await GlobalSettings.GetTokenAsync();
                                            };
                                        })
                                        .WithAutomaticReconnect(new SignalRRetryPolicy())
                                        .Build();

                SocketStore.RetailPos.Closed += (exception) =>
                {
                    hspLogger.LogInfo("Socket Status CLOSED ErrorDetail:" + exception?.Message);
                    return Task.CompletedTask;
                };

                SocketStore.RetailPos.Reconnecting += (exception) =>
                {
                    hspLogger.LogInfo($"Socket Status Reconnecting");
                    return Task.CompletedTask;
                };

                // After an automatic reconnect, any payment results saved while the link was down
                // are replayed.
                SocketStore.RetailPos.Reconnected += async (connectionId) =>
                {
                    hspLogger.LogInfo("Socket Status Reconnected: " + connectionId);
                    await ResendPendingResponses();
                };

                // Blocks until the first connection completes. A failure surfaces as an
                // AggregateException caught below, which is why the log joins two levels of inner
                // messages.
                SocketStore.RetailPos.StartAsync().Wait();

                hspLogger.LogInfo("SignalR connection established successfully.");

                // Belleğe takılan ödemeleri gönder
                Task.Run(async () =>
                {
                    // Runs on the thread pool, so Init goes on registering handlers without
                    // waiting for the replay.
                    await ResendPendingResponses();
                });

                // Answers a hub health check. ResponseData is "IDLE" when the connector ping
                // succeeds and "BUSY" when it returns false. Status stays true in both cases and
                // is false only when an exception occurs, such as when no connector exists for the
                // WorkId.
                SocketStore.RetailPos.On<RetailPosRequest>("StartPing", (mesaj) =>
                {
                    hspLogger.LogInfo("StartPing Received: " + mesaj.TraceId);

                    var res = new RetailPosResponse();
                    res.TraceId = mesaj.TraceId;
                    try
                    {
                        var posName = GetConnectorName(GlobalSettings.Config.Terminal.WorkId);
                        var connector = GetConnector(GlobalSettings.Config.Terminal.WorkId);
                        if (connector == null)
                            throw new Exception($"{posName} bağlantısı bulunamadı! Lütfen eşleştirme yapınız!");
                        var isPingSuccess = false;
                        // For WorkId "2" the device is never pinged; once a connector exists, the
                        // reply is always IDLE.
                        if (GlobalSettings.Config.Terminal.WorkId == "2")
                        {
                            isPingSuccess = true;
                        }
                        else
                        {
                            isPingSuccess = connector.Ping();
                        }

                        res.Status = true;
                        res.ResponseData = isPingSuccess ? "IDLE" : "BUSY";
                    }
                    catch (Exception ex)
                    {
                        res.Status = false;
                        res.ErrorMessage = ex.Message;
                    }
                    // The reply is sent with a blocking wait inside the handler. If sending fails,
                    // the exception leaves the handler uncaught and the log line below is skipped.
                    SocketStore.RetailPos.InvokeAsync("ResultPing", res).Wait();
                    hspLogger.LogInfo("ResultPing Sent: " + mesaj.TraceId);

                });

                SocketStore.RetailPos.On<RetailPosRequest>("StartReport", (mesaj) =>
                {
                    hspLogger.LogInfo("StartReport Received: " + mesaj.TraceId);

                    var resp = new RetailPosResponse();
                    resp.ReportType = mesaj.ReportType;
                    resp.TraceId = mesaj.TraceId;
                    try
                    {
                        var posName = GetConnectorName(GlobalSettings.Config.Terminal.WorkId);
                        var connector = GetConnector(GlobalSettings.Config.Terminal.WorkId);
                        if (connector == null)
                            throw new Exception($"{posName} bağlantısı bulunamadı! Lütfen eşleştirme yapınız!");

                        // Data is deserialized before the report type is checked, so missing or
                        // malformed JSON is reported with the serializer's message rather than the
                        // invalid-type message.
                        var zFisBilgi = JsonConvert.DeserializeObject<OkcZFisBilgi>(mesaj.Data);
                        bool isReportSuccess = false;
                        // Only "ZREPORT" and "XREPORT" are accepted, compared case-sensitively,
                        // and any other value becomes an error response. A connector that returns
                        // false also becomes an error response.
                        if (mesaj.ReportType == "ZREPORT")
                            isReportSuccess = connector.SendZReport(zFisBilgi);
                        else if (mesaj.ReportType == "XREPORT")
                            isReportSuccess = connector.SendXReport(zFisBilgi);
                        else
                            throw new Exception($"{posName} Geçersiz yazdırma tipi!");
                        if (!isReportSuccess)
                            throw new Exception($"{posName} yazdırma hatası!");

                        resp.Status = true;
                    }
                    catch (Exception ex)
                    {
                        resp.Status = false;
                        resp.ErrorMessage = ex.Message;

                    }
                    SocketStore.RetailPos.InvokeAsync("ResultReport", resp).Wait();
                    hspLogger.LogInfo("ResultReport Sent: " + mesaj.TraceId);
                });

                // Unlike the other handlers, this payment result is not simply dropped when the
                // hub cannot be reached. It goes through the retry path and, if that fails, the
                // pending-file path.
                SocketStore.RetailPos.On<RetailPosRequest>("StartPay", (mesaj) =>
                {
                    hspLogger.LogInfo("StartPay Received: " + mesaj.TraceId);

                    var resp = new RetailPosResponse();
                    resp.TraceId = mesaj.TraceId;
                    try
                    {
                        // Empty Data is rejected before the connector lookup, so this message
                        // takes precedence over the missing-connector one.
                        if (mesaj.Data.IsEmpty())
                            throw new Exception("Ödeme bilgisi bulunamadı!");
                        var posName = GetConnectorName(GlobalSettings.Config.Terminal.WorkId);
                        var connector = GetConnector(GlobalSettings.Config.Terminal.WorkId);
                        if (connector == null)
                            throw new Exception($"{posName} bağlantısı bulunamadı! Lütfen eşleştirme yapınız!");

                        // Status and ErrorMessage mirror the connector's result. The whole result
                        // object is also serialized into ResponseData for the hub.
                        var paymentReq = JsonConvert.DeserializeObject<DocumentRequest>(mesaj.Data);
                        var paymentRes = connector.CreateDocument(paymentReq);
                        resp.Status = paymentRes.Success;
                        resp.ErrorMessage = paymentRes.ErrorMsg;
                        resp.ResponseData = JsonConvert.SerializeObject(paymentRes);
                    }
                    catch (Exception ex)
                    {
                        resp.Status = false;
                        resp.ErrorMessage = ex.Message;
                    }

                    // Retry ile gönder, başarısız olursa pending'e kaydet
                    SendResultPayWithRetry(resp).Wait();
                    // Logged once SendResultPayWithRetry returns, which also happens when the
                    // result was only saved to the pending folder, so this line does not prove
                    // delivery.
                    hspLogger.LogInfo("ResultPay Sent: " + mesaj.TraceId);
                });

                SocketStore.RetailPos.On<RetailPosRequest>("SendPrinter", (mesaj) =>
                {
                    hspLogger.LogInfo("StartPrinter Received: " + mesaj.TraceId);

                    var resp = new RetailPosResponse();
                    resp.ReportType = mesaj.ReportType;
                    resp.TraceId = mesaj.TraceId;
                    try
                    {
                        // A disabled printer and empty Data are both checked before any decoding
                        // or printing.
                        if (!GlobalSettings.Config.Printer.Enabled)
                            throw new Exception("Yazıcı aktif değil!");

                        if (mesaj.Data.IsEmpty())
                            throw new Exception("Gönderilen veri bulunamadı!");

                        Printer printer = new Printer();
                        // Data must be the Base64 form of raw printer bytes. Invalid Base64 throws
                        // a FormatException, which becomes an error response; otherwise the
                        // decoded bytes are passed unchanged to the configured printer name.
                        var stream = new MemoryStream(Convert.FromBase64String(mesaj.Data));
                        printer.PrintRawStream(GlobalSettings.Config.Printer.PrinterName, stream, "Telbetra CloudPrint");
                        resp.Status = true;
                    }
                    catch (Exception ex)
                    {
                        resp.Status = false;
                        resp.ErrorMessage = ex.Message;

                    }
                    SocketStore.RetailPos.InvokeAsync("ResultPrinter", resp).Wait();
                    hspLogger.LogInfo("ResultPrinter Sent: " + mesaj.TraceId);
                });

                // Shows a blocking message box on the handler's thread, disposes the first open
                // form on its owning thread, and then asks the application to exit.
                SocketStore.RetailPos.On("ExeClose", () =>
                {
                    hspLogger.LogInfo("Güncelleme aktif, uygulama kapatılıyor");
                    MessageBox.Show("Güncelleme aktif, uygulama kapatılacak! Lütfen uygulamayı tekrar açınız.");
                    // The first open form is taken as the main one. Invoke runs Dispose on the
                    // thread that created that form.
                    var mainForm = Application.OpenForms.Count > 0 ? Application.OpenForms[0] : null;
                    if (mainForm != null)
                    {
                        mainForm.Invoke(new MethodInvoker(() =>
                        {
                            mainForm.Dispose();
                        }));
                    }
                    Application.Exit();
                });

                SocketStore.RetailPos.On("StartScaleSending", async () =>
                {
                    hspLogger.LogInfo("StartScaleSending Received");
                    // The flag is set before the immediate send below, so WeightUpdated events
                    // from this point on are forwarded as well.
                    _shouldSendWeight = true;
                    // The current weight of a connected scale is sent right away, so the hub does
                    // not have to wait for the scale to change.
                    if (ConnectorStore.ScaleConnector != null)
                        await SendWeightToSocket(ConnectorStore.ScaleConnector.CurrentWeight);
                });

                SocketStore.RetailPos.On("CloseScaleSending", () =>
                {
                    hspLogger.LogInfo("CloseScaleSending Received");
                    _shouldSendWeight = false;
                });

                // The subscription is attached only if a scale connector already exists when Init
                // runs. From then on, the flag decides whether each reading is sent.
                if (ConnectorStore.ScaleConnector != null)
                {
                    ConnectorStore.ScaleConnector.WeightUpdated += async (w) =>
                    {
                        if (!_shouldSendWeight) return;
                        await SendWeightToSocket(w);
                    };
                }

            }
            catch (Exception ex)
            {
                // Only the first three exception messages in the chain are logged; a missing inner
                // exception adds an empty piece to the text.
                hspLogger.LogInfo("SignalR Connection Error Detail: " + ex.Message + " " + ex.InnerException?.Message + " " + ex?.InnerException?.InnerException?.Message);

                // Answering Yes calls Init again recursively, building a new connection and
                // replacing SocketStore.RetailPos. Answering No leaves whatever connection was
                // built above, unstarted.
                if (MessageBox.Show("CloudPrint bağlantısı başarısız. Lütfen bilgileri kontrol ediniz. Yeniden denemek ister misiniz?", "Bağlantı Başarısız", MessageBoxButtons.YesNo, MessageBoxIcon.Error)
                    == DialogResult.Yes)
                {
                    Init(trayIcon);
                }
            }
        }

        /// <summary>
        /// Maps the configured WorkId to a name used in error messages. An unknown WorkId gives
        /// null, and the interpolated message then starts with an empty name.
        /// </summary>
        private string GetConnectorName(string workId)
        {
            switch (workId)
            {
                case "2":
                    return "PAVO";
                case "3":
                    return "Hugin";
                case "4":
                    return "Ingenico";
                case "5":
                    return "InPos";
                default:
                    return null;
            }
        }

        /// <summary>
        /// Uses the same WorkId cases as GetConnectorName and returns the stored connector
        /// instance. Unknown ids and unset connectors both give null, which every caller turns into
        /// the "not found" error.
        /// </summary>
        private IPosConnector GetConnector(string workId)
        {
            switch (workId)
            {
                case "2":
                    return ConnectorStore.PavoConnector;
                case "3":
                    return ConnectorStore.HuginConnector;
                case "4":
                    return ConnectorStore.IngenicoConnector;
                case "5":
                    return ConnectorStore.InposConnector;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Sends only while the connection is open, and does not wait for a hub reply; readings
        /// taken while disconnected are dropped, not queued. Errors are logged and swallowed, so
        /// the scale event handler never throws from here. A terminal Id that does not parse as an
        /// integer is sent as 0.
        /// </summary>
        private async Task SendWeightToSocket(string weight)
        {
            try
            {
                if (SocketStore.RetailPos != null && SocketStore.RetailPos.State == HubConnectionState.Connected)
                {
                    await SocketStore.RetailPos.SendAsync("SendWeight", new RetailPosRequest()
                    {
                        ClientId = GlobalSettings.Config.Api.ClientId,
                        TerminalId = int.TryParse(GlobalSettings.Config.Terminal.Id, out int tId) ? tId : 0,
                        Data = weight
                    });
                }
            }
            catch (Exception ex)
            {
                hspLogger.LogError("Error sending weight to socket: " + ex.Message);
            }
        }

        // ResultPay retry mekanizması: 3 kez dene, 2sn aralıklarla
        private async Task SendResultPayWithRetry(RetailPosResponse resp, int maxRetries = 3)
        {
            // With the default of 3, a disconnected state waits 2 s after every check, including
            // the last, so about 6 s pass before saving. An exception waits only between attempts.
            // A maxRetries of 0 skips the loop and saves at once.
            for (int attempt = 0; attempt < maxRetries; attempt++)
            {
                try
                {
                    if (SocketStore.RetailPos != null && SocketStore.RetailPos.State == HubConnectionState.Connected)
                    {
                        await SocketStore.RetailPos.InvokeAsync("ResultPay", resp);
                        hspLogger.LogInfo("ResultPay sent successfully: " + resp.TraceId);
                        return;
                    }
                    else
                    {
                        hspLogger.LogInfo($"ResultPay attempt {attempt + 1}: Connection not ready, waiting...");
                        await Task.Delay(2000);
                    }
                }
                catch (Exception ex)
                {
                    hspLogger.LogError($"ResultPay failed attempt {attempt + 1}: {ex.Message}");
                    if (attempt < maxRetries - 1)
                        await Task.Delay(2000);
                }
            }

            // Tüm denemeler başarısız — belleğe kaydet
            hspLogger.LogInfo($"ResultPay failed after {maxRetries} attempts, saving to local cache: {resp.TraceId}");
            // Reached only when no attempt succeeded, because a successful invoke returns early.
            SavePendingResponse(resp);
        }

        // JSON dosyası olarak belleğe kaydet
        private void SavePendingResponse(RetailPosResponse resp)
        {
            try
            {
                EnsurePendingDirectoryExists();
                // The file is named after the TraceId, so saving a second result with the same
                // TraceId overwrites the earlier file. A result without a TraceId gets a random
                // one, so the resend finds its file by the same name.
                if (resp.TraceId == null)
                    resp.TraceId = Guid.NewGuid().ToString();
                var fileName = $"{resp.TraceId}.json";
                var filePath = GetPendingFilePath(fileName);
                var json = JsonConvert.SerializeObject(resp);
                File.WriteAllText(filePath, json);
                hspLogger.LogInfo($"Pending response saved to local cache: {filePath}");

                // Dosyanın var olduğunu doğrula
                if (File.Exists(filePath))
                {
                    hspLogger.LogInfo($"Pending file verified: {filePath}");
                }
                else
                {
                    hspLogger.LogError($"Pending file NOT found after save: {filePath}");
                }
            }
            catch (Exception ex)
            {
                // A failed write is only logged; the caller is not told, so that result ends up in
                // neither the hub nor the folder.
                hspLogger.LogError($"Error saving pending response: {ex.Message}");
            }
        }

        // Belleğe takılan ödemelerin sayısını döner
        public int GetPendingCount()
        {
            // Unreadable files stay in the folder but are not counted here, because counting goes
            // through a full load.
            int count = LoadPendingResponses().Count;
            if (count > 0)
            {
                hspLogger.LogInfo($"Pending count: {count}, Directory: {_pendingDir}");
            }
            return count;
        }

        // Manuel olarak belleğe takılan ödemeleri CloudPrint'e gönderir
        public async Task ManualResendPendingAsync()
        {
            // Performs the same replay as after a reconnect. Entries that cannot be sent stay in
            // the folder for the next call.
            await ResendPendingResponses();
        }

        // Belleğe takılan ödemelerin listesini döner (form gösterimi için)
        public List<RetailPosResponse> GetPendingList()
        {
            // Returns freshly parsed objects, so changing them in a form does not alter the saved
            // files.
            return LoadPendingResponses();
        }

        // Belleği tarayıp pending JSON dosyalarını oku
        private List<RetailPosResponse> LoadPendingResponses()
        {
            var list = new List<RetailPosResponse>();
            try
            {
                if (!Directory.Exists(_pendingDir))
                    return list;

                // Only *.json files directly inside the folder are read. Each file has its own
                // try, so one bad file does not stop the rest, and a file whose content is JSON
                // null is skipped.
                var files = Directory.GetFiles(_pendingDir, "*.json");
                foreach (var file in files)
                {
                    try
                    {
                        var json = File.ReadAllText(file);
                        var resp = JsonConvert.DeserializeObject<RetailPosResponse>(json);
                        if (resp != null)
                            list.Add(resp);
                    }
                    catch (Exception fileEx)
                    {
                        hspLogger.LogError($"Error reading pending file {file}: {fileEx.Message}");
                    }
                }
            }
            catch (Exception ex)
            {
                hspLogger.LogError($"Error loading pending responses: {ex.Message}");
            }
            return list;
        }

        // Belleği tarayıp pending ResultPay'leri gönder
        private async Task ResendPendingResponses()
        {
            try
            {
                // The list is a snapshot taken once. Results saved while this loop runs wait for
                // the next replay.
                var pending = LoadPendingResponses();
                if (pending.Count == 0)
                {
                    hspLogger.LogInfo("No pending responses to resend");
                    return;
                }

                hspLogger.LogInfo($"Found {pending.Count} pending responses to resend");

                foreach (var resp in pending)
                {
                    try
                    {
                        // When the connection is not open, the entry is skipped without waiting
                        // and its file is kept; there is no retry within one pass.
                        if (SocketStore.RetailPos != null && SocketStore.RetailPos.State == HubConnectionState.Connected)
                        {
                            await SocketStore.RetailPos.InvokeAsync("ResultPay", resp);
                            hspLogger.LogInfo($"Pending response resent successfully: {resp.TraceId}");

                            // Gönderilen dosyayı sil
                            var jsonFile = $"{resp.TraceId}.json";
                            // The file name is rebuilt from the TraceId the same way
                            // SavePendingResponse built it. The file is deleted only after the hub
                            // call has returned without error.
                            var filePath = GetPendingFilePath(jsonFile);
                            if (File.Exists(filePath))
                            {
                                File.Delete(filePath);
                                hspLogger.LogInfo($"Pending file deleted: {jsonFile}");
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failing entry is logged and the loop moves on, and its file remains
                        // for a later replay.
                        hspLogger.LogError($"Error resending pending response {resp.TraceId}: {ex.Message}");
                    }
                }
            }
            catch (Exception ex)
            {
                hspLogger.LogError($"Error in ResendPendingResponses: {ex.Message}");
            }
        }
    }
}
