/*
 * Tests RetailPosSocket end to end. A Cloud process hosts the hub, an InposDevice process plays
 * the paired payment terminal, and for scale and printer tests a socat pty and an lp script on
 * PATH stand in. The tests make the hub call the socket by POSTing to the cloud's /test/send route
 * for terminal 1, then poll /test/replies until an answer with the same trace id shows up.
 * GlobalSettings.Config, ConnectorStore and SocketStore are static, so the constructor resets them
 * before each test and Dispose clears them afterwards, and the Kiosk collection keeps these tests
 * from running in parallel with others in that collection. Results the socket cannot deliver go to
 * the pending folder as one JSON file per trace id and are sent once the hub is back.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Telbetra.Pos.BaseLibrary;
using Telbetra.Pos.BaseLibrary.Models;
using Telbetra.PosLibrary.Inpos;
using Telbetra.PosLibrary.Scales;
using Xunit;
using Zensaro.Kiosk.Config;
using Zensaro.Kiosk.Socket;
using Zensaro.Kiosk.Utils;

namespace Zensaro.Tests
{
    /// <summary>
    /// RetailPosSocket joined to the cloud stand-in's hub, with an inPos device paired against its
    /// stand-in; the hub's calls are sent and the terminal's answers read through the tester.
    /// </summary>
    [Collection("Kiosk")]
    public class RetailPosSocketTests : IDisposable
    {
        /// <summary>
        /// The serial the inPos device process is started with and the connector pairs against.
        /// </summary>
        private const string Serial = "T60008697969";
        private readonly int _cloudPort = StandIns.FreePort();
        private readonly int _devicePort = StandIns.FreePort();
        private readonly Process _device;
        private readonly HttpClient _http = new HttpClient();
        /// <summary>
        /// Folder next to the test binaries where the socket keeps undelivered results, as
        /// {traceId}.json.
        /// </summary>
        private readonly string _pending = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "pending");
        /// <summary>
        /// Not readonly because one test kills the cloud and starts it again on the same port.
        /// </summary>
        private Process _cloud;

        public RetailPosSocketTests()
        {
            // Stops WinForms from installing its synchronization context on this thread, which
            // would post await continuations to a message loop the test thread never pumps.
            WindowsFormsSynchronizationContext.AutoInstall = false;
            // Started before the config below is filled in, since Api.Host points at its URL.
            _cloud = StartCloud();
            _device = StandIns.StartDotnet("InposDevice", _devicePort, $"{_devicePort} {Serial}");
            GlobalSettings.Config = new HbConfig();
            GlobalSettings.Config.Api.Host = Url;
            GlobalSettings.Config.Api.UserName = "demo";
            GlobalSettings.Config.Api.Password = "secret";
            GlobalSettings.Config.Api.ClientId = 7;
            // Terminal id "1" must match the /1/ segment in the Send and Replies routes.
            GlobalSettings.Config.Terminal.Id = "1";
            GlobalSettings.Config.Terminal.WorkId = "5";
            // Clears any token an earlier test left in the static settings.
            GlobalSettings.SetToken(null);
            ConnectorStore.InposConnector = new InposConnector();
            ConnectorStore.InposConnector.Init(new HspLogger(null), null, null);
            Assert.True(ConnectorStore.InposConnector.StartPair("127.0.0.1", _devicePort, Serial));
            // Leftover files from an earlier test would be resent and skew the pending counts.
            if (Directory.Exists(_pending))
                Directory.Delete(_pending, true);
        }

        public void Dispose()
        {
            // Waits for the socket to stop before the processes are killed, and the stores are
            // then nulled so the next test starts empty.
            SocketStore.RetailPos?.StopAsync().Wait();
            SocketStore.RetailPos = null;
            ConnectorStore.InposConnector = null;
            ConnectorStore.ScaleConnector = null;
            StandIns.Stop(_cloud);
            StandIns.Stop(_device);
        }

        private string Url => "http://127.0.0.1:" + _cloudPort;

        /// <summary>
        /// The user list it is started with matches the Api user and password set in the
        /// constructor.
        /// </summary>
        private Process StartCloud() => StandIns.StartDotnet("Cloud", _cloudPort, $"--urls {Url} --users demo:secret");

        private RetailPosSocket Connect()
        {
            var socket = new RetailPosSocket(new HspLogger(null));
            // Init takes no argument here; the wait below is needed before any Send.
            socket.Init(null);
            // Init registers the handlers after the connection starts, and the hub adds it to the
            // terminal's group as it connects.
            Thread.Sleep(1000);
            return socket;
        }

        /// <summary>
        /// POSTs the request as a JSON body, or an empty body when there is none; .Result blocks,
        /// and a non-success status throws at once.
        /// </summary>
        private void Send(string method, object request = null) =>
            _http.PostAsync($"{Url}/test/send/1/{method}", new StringContent(request == null ? "" : JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json")).Result.EnsureSuccessStatusCode();

        /// <summary>
        /// Reads every reply the hub has stored for terminal 1. The key "method" is matched
        /// case-insensitively, but its value is compared to method exactly.
        /// </summary>
        private List<JObject> Replies(string method) =>
            JArray.Parse(_http.GetStringAsync($"{Url}/test/replies/1").Result).OfType<JObject>()
                .Where(r => (string)r.GetValue("method", StringComparison.OrdinalIgnoreCase) == method).ToList();

        /// <summary>
        /// Polls every 100 ms, so the default 10 seconds means 100 tries, and throws naming the
        /// method and trace id if no reply with that trace id appears.
        /// </summary>
        private JObject Reply(string method, string traceId, int seconds = 10)
        {
            for (int i = 0; i < seconds * 10; i++)
            {
                var reply = Replies(method).FirstOrDefault(r => (string)r["traceId"] == traceId);
                if (reply != null)
                    return reply;
                Thread.Sleep(100);
            }
            throw new TimeoutException(method + " " + traceId);
        }

        /// <summary>
        /// Returned as a JSON string because the hub passes Data as text; 2 × 10 = 20 cash covers
        /// it, and DocumentId 31 is checked in the reply.
        /// </summary>
        private static string Sale() => JsonConvert.SerializeObject(new DocumentRequest
        {
            DocType = OkcDocumentTypes.FIS,
            DocumentId = 31,
            Items = new List<DocumentItem> { new DocumentItem { Name = "çay", Quantity = 2, Price = 10m } },
            Payments = new List<PaymentItem> { new PaymentItem { Type = PaymentTypes.CASH, Amount = 20m } }
        });

        [Fact]
        public void PingAnswersIdleWithThePairedDeviceAndAnErrorWithoutOne()
        {
            Connect();
            Send("StartPing", new { TraceId = "p1" });
            // With the device paired, the ping's responseData is the plain text IDLE.
            Assert.Equal("IDLE", (string)Reply("ResultPing", "p1")["responseData"]);

            // Removing the connector after connecting shows that each ping reads ConnectorStore at
            // call time.
            ConnectorStore.InposConnector = null;
            Send("StartPing", new { TraceId = "p2" });
            var reply = Reply("ResultPing", "p2");
            Assert.False((bool)reply["status"]);
            Assert.Contains("InPos bağlantısı bulunamadı", (string)reply["errorMessage"]);
        }

        [Fact]
        public void ReportsRunForZAndXOnlyAndPaymentsBecomeReceipts()
        {
            Connect();
            // All three calls go out before any reply is read, so each answer is matched by its
            // trace id, not by the order they arrive in.
            Send("StartReport", new { TraceId = "r1", ReportType = "ZREPORT", Data = "{}" });
            Send("StartReport", new { TraceId = "r2", ReportType = "XREPORT", Data = "{}" });
            Send("StartReport", new { TraceId = "r3", ReportType = "MONTHLY", Data = "{}" });
            Assert.True((bool)Reply("ResultReport", "r1")["status"]);
            Assert.True((bool)Reply("ResultReport", "r2")["status"]);
            Assert.Contains("Geçersiz yazdırma tipi", (string)Reply("ResultReport", "r3")["errorMessage"]);

            Send("StartPay", new { TraceId = "s1", Data = Sale() });
            // An empty Data string is rejected with a message, not with an exception.
            Send("StartPay", new { TraceId = "s2", Data = "" });
            var paid = Reply("ResultPay", "s1");
            Assert.True((bool)paid["status"]);
            var document = JsonConvert.DeserializeObject<DocumentResponse>((string)paid["responseData"]);
            // responseData is itself a serialized DocumentResponse: the id 31 echoed back,
            // success, and a first payment of 20.
            Assert.Equal((31, true, 20m), (document.DocumentId, document.Success, document.Payments[0].PaidTotal));
            var empty = Reply("ResultPay", "s2");
            Assert.Equal((false, "Ödeme bilgisi bulunamadı!"), ((bool)empty["status"], (string)empty["errorMessage"]));
        }

        [Fact]
        public void PrintJobsReachTheSavedPrintersQueue()
        {
            // A stand-in for CUPS' lp on PATH keeps what it is handed.
            var spool = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "lp-" + Guid.NewGuid().ToString("N"))).FullName;
            File.WriteAllText(Path.Combine(spool, "lp"), "#!/bin/sh\nprintf '%s\\n' \"$@\" > \"$(dirname \"$0\")/args\"\ncat > \"$(dirname \"$0\")/job\"\n");
            Process.Start("chmod", "+x " + Path.Combine(spool, "lp")).WaitForExit();
            // Put ahead of the rest of PATH so that the lp the socket calls resolves to the
            // script; the change holds for the whole test process.
            Environment.SetEnvironmentVariable("PATH", spool + ":" + Environment.GetEnvironmentVariable("PATH"));
            Connect();

            Send("SendPrinter", new { TraceId = "j1", Data = Convert.ToBase64String(Encoding.ASCII.GetBytes("FIS\n")) });
            // A fresh HbConfig has the printer disabled, so the job is refused before lp is
            // called.
            Assert.Equal("Yazıcı aktif değil!", (string)Reply("ResultPrinter", "j1")["errorMessage"]);

            GlobalSettings.Config.Printer.Enabled = true;
            GlobalSettings.Config.Printer.PrinterName = "kasa-yazici";
            // Data is base64, and the decoded bytes must reach lp's stdin unchanged.
            Send("SendPrinter", new { TraceId = "j2", Data = Convert.ToBase64String(Encoding.ASCII.GetBytes("FIS\n")) });
            Assert.True((bool)Reply("ResultPrinter", "j2")["status"]);
            Assert.Equal("FIS\n", File.ReadAllText(Path.Combine(spool, "job")));
            // The saved printer name must appear as one of lp's arguments.
            Assert.Contains("kasa-yazici", File.ReadAllLines(Path.Combine(spool, "args")));
        }

        [Fact]
        public void ScaleWeightsStreamBetweenStartAndCloseScaleSending()
        {
            var scaleSide = Path.Combine(Path.GetTempPath(), "scale-" + Guid.NewGuid().ToString("N"));
            // The scale side is written to by the test, and the connector opens the "-port" side.
            var socat = StandIns.StartScalePty(scaleSide);
            try
            {
                ConnectorStore.ScaleConnector = new ScaleConnector(null);
                Assert.True(ConnectorStore.ScaleConnector.Connect(scaleSide + "-port", false));
                Connect();
                using (var scale = new StreamWriter(scaleSide) { AutoFlush = true })
                {
                    // The weight written before StartScaleSending is still expected among the
                    // replies; the one written after CloseScaleSending is not. The sleeps give the
                    // serial reader and the hub time between steps.
                    scale.Write("ST,GS,+000.100kg\r\n");
                    Thread.Sleep(500);
                    Send("StartScaleSending");
                    Thread.Sleep(500);
                    scale.Write("ST,GS,+001.250kg\r\n");
                    Thread.Sleep(1000);
                    Send("CloseScaleSending");
                    Thread.Sleep(500);
                    scale.Write("ST,GS,+002.000kg\r\n");
                    Thread.Sleep(1000);
                }
                // Raw lines such as "+001.250kg" come through as "1.250", in the order they were
                // written.
                Assert.Equal(new[] { "0.100", "1.250" }, Replies("SendWeight").Select(r => (string)r["data"]));
            }
            finally
            {
                // Runs even when an assert fails, so the pty and socat process never outlive the
                // test.
                ConnectorStore.ScaleConnector.Disconnect();
                StandIns.Stop(socat);
            }
        }

        [Fact]
        public void PaymentResultIsKeptWhileTheHubIsDownAndSentWhenItIsBack()
        {
            var socket = Connect();
            // The device holds the sale while the hub goes down.
            Process.Start("kill", "-STOP " + _device.Id).WaitForExit();
            Send("StartPay", new { TraceId = "down1", Data = Sale() });
            Thread.Sleep(1000);
            StandIns.Stop(_cloud);
            // SIGCONT lets the device answer, and since the hub is gone the socket has to save the
            // result.
            Process.Start("kill", "-CONT " + _device.Id).WaitForExit();

            var file = Path.Combine(_pending, "down1.json");
            // Waits up to 15 seconds (150 × 100 ms) for the saved file.
            for (int i = 0; i < 150 && !File.Exists(file); i++)
                Thread.Sleep(100);
            Assert.True(File.Exists(file));
            Assert.Equal(1, socket.GetPendingCount());

            // Started again on the same port, so the Url in the config still points at it.
            _cloud = StartCloud();
            // The longer 30-second wait allows for the socket reconnecting before it resends.
            Assert.True((bool)Reply("ResultPay", "down1", 30)["status"]);
            // The file is deleted once the result has been delivered.
            Assert.False(File.Exists(file));
        }

        [Fact]
        public void PendingResultsFromAnEarlierRunAreSentAtStartAndDeleted()
        {
            Directory.CreateDirectory(_pending);
            // Written in the same shape the socket saves, with a trace id of old1.
            File.WriteAllText(Path.Combine(_pending, "old1.json"), JsonConvert.SerializeObject(new { TraceId = "old1", Status = true, ResponseData = "{}" }));
            var socket = Connect();
            Assert.True((bool)Reply("ResultPay", "old1")["status"]);
            // The count may lag behind the reply, so it is polled for up to 5 seconds before being
            // asserted as zero.
            for (int i = 0; i < 50 && socket.GetPendingCount() > 0; i++)
                Thread.Sleep(100);
            Assert.Equal(0, socket.GetPendingCount());
        }
    }
}
