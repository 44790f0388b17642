/*
 * Two groups of device tests. InposConnectorTests starts a device process on a fresh port for each
 * test and drives pairing, Ping, departments, sales, reports and a short payment through
 * InposConnector. ScaleConnectorTests gets a linked pair of paths from StandIns.StartScalePty and
 * writes scale lines into one end. It then checks that ScaleConnector, reading the other end,
 * parses the weights and raises its events until it disconnects.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Telbetra.Pos.BaseLibrary;
using Telbetra.Pos.BaseLibrary.Models;
using Telbetra.PosLibrary.Inpos;
using Telbetra.PosLibrary.Scales;
using Xunit;

namespace Zensaro.Tests
{
    public class InposConnectorTests : IDisposable
    {
        private const string Serial = "T60008697969";
        /// <summary>
        /// Each test instance takes its own free port and device process, both torn down in
        /// Dispose.
        /// </summary>
        private readonly int _port = StandIns.FreePort();
        private readonly Process _device;
        private readonly InposConnector _inpos = new InposConnector();

        public InposConnectorTests()
        {
            _device = StandIns.StartDotnet("InposDevice", _port, $"{_port} {Serial}");
            // Init gets a logger built on null and two null arguments; pairing is left to each
            // test.
            _inpos.Init(new HspLogger(null), null, null);
        }

        public void Dispose() => StandIns.Stop(_device);

        [Fact]
        public void PingFollowsPairingAndClose()
        {
            Assert.False(_inpos.Ping());
            // A serial that differs from the one the device was started with is refused, and Ping
            // stays false.
            Assert.False(_inpos.StartPair("127.0.0.1", _port, "T00000000000"));
            Assert.False(_inpos.Ping());

            Assert.True(_inpos.StartPair("127.0.0.1", _port, Serial));
            Assert.True(_inpos.Ping());

            // Close drops the pairing, so Ping goes back to false.
            _inpos.Close();
            Assert.False(_inpos.Ping());
        }

        [Fact]
        public void PairedDeviceTakesDepartmentsDocumentsAndReports()
        {
            IPosConnector pos = _inpos;
            Assert.True(pos.StartPair("127.0.0.1", _port, Serial));
            Assert.True(pos.SetDepartments(new OkcDepartmantList
            {
                Items = new List<OkcDepartmantItem> { new OkcDepartmantItem { Name = "KDV10", TaxRate = 10 } }
            }));

            var request = new DocumentRequest
            {
                DocType = OkcDocumentTypes.FIS,
                DocumentId = 11,
                // 3 x 10 less 2.00 on the line, then 10 % off the document: 25.20.
                Items = new List<DocumentItem> { new DocumentItem { Name = "çay", Quantity = 3, Price = 10m,
                    Discount = new DocumentItemDiscount { Type = OkcDiscountTypes.VALUE, Amount = 2m } } },
                Discount = new DocumentItemDiscount { Type = OkcDiscountTypes.PERCENT, Percentage = 10 },
                Payments = new List<PaymentItem>
                {
                    new PaymentItem { DocumentPaymentId = 1, Type = PaymentTypes.CASH, Amount = 10m },
                    new PaymentItem { DocumentPaymentId = 2, Type = PaymentTypes.CREDIT, Amount = 15.20m }
                }
            };
            // The same request object is sent twice, and the second sale's receipt number is one
            // higher than the first.
            var first = pos.CreateDocument(request);
            var second = pos.CreateDocument(request);

            Assert.True(first.Success, first.ErrorMsg);
            Assert.Equal(11, first.DocumentId);
            Assert.Equal(int.Parse(first.FisNo) + 1, int.Parse(second.FisNo));
            Assert.Equal(new decimal[] { 10m, 15.20m }, first.Payments.ConvertAll(p => p.PaidTotal));
            Assert.Equal(PaymentTypes.CREDIT, first.Payments[1].Type);

            Assert.True(pos.SendXReport(null));
            // The Z report ends the Z number the first sale was printed under, so the next sale
            // shows that number plus one.
            Assert.True(pos.SendZReport(new OkcZFisBilgi()));
            var afterZ = pos.CreateDocument(request);
            Assert.Equal(int.Parse(first.Zno) + 1, int.Parse(afterZ.Zno));

            // A 15.19 card payment with 10 in cash makes 25.19, one cent short of 25.20, and the
            // device refuses the sale.
            request.Payments[1].Amount = 15.19m;
            var refused = pos.CreateDocument(request);
            Assert.False(refused.Success);
            Assert.StartsWith("Ödeme eksik", refused.ErrorMsg);
        }
    }

    public class ScaleConnectorTests : IDisposable
    {
        /// <summary>
        /// A unique temp path per test instance keeps repeated or parallel runs from sharing one.
        /// </summary>
        private readonly string _scaleSide = Path.Combine(Path.GetTempPath(), "scale-" + Guid.NewGuid().ToString("N"));
        private readonly string _portSide;
        private readonly Process _socat;

        public ScaleConnectorTests()
        {
            // The connector opens this path while the test writes to _scaleSide.
            _portSide = _scaleSide + "-port";
            _socat = StandIns.StartScalePty(_scaleSide);
        }

        public void Dispose() => StandIns.Stop(_socat);

        [Fact]
        public void WeightsWrittenByTheScaleArriveUntilDisconnect()
        {
            var scale = new ScaleConnector(null);
            var weights = new List<string>();
            var raw = new List<string>();
            scale.WeightUpdated += w => { lock (weights) weights.Add(w); };
            scale.RawLine += l => { lock (raw) raw.Add(l); };

            // Passing true makes the connector report UsingRaw, and RawLine then delivers each
            // line as it is read.
            Assert.True(scale.Connect(_portSide, true));
            Assert.True(scale.IsConnected);
            Assert.True(scale.UsingRaw);

            using (var writer = new StreamWriter(_scaleSide))
            {
                // Lines end in CR LF. The status prefix, sign and leading zeros are dropped, so
                // +001.250kg becomes 1.250 and -000.500kg becomes -0.500.
                writer.Write("ST,GS,+001.250kg\r\n");
                writer.Write("US,GS,-000.500kg\r\n");
                writer.Flush();
                // Polls up to 50 times at 100 ms for both weights, since they arrive through
                // events rather than being returned.
                for (int i = 0; i < 50 && weights.Count < 2; i++)
                    Thread.Sleep(100);
            }

            Assert.Equal(new[] { "1.250", "-0.500" }, weights);
            Assert.Equal("-0.500", scale.CurrentWeight);
            // RawLine receives the line without its CR LF.
            Assert.Equal("ST,GS,+001.250kg", raw[0]);

            scale.Disconnect();
            Assert.False(scale.IsConnected);
        }

        [Fact]
        public void ConnectingToAMissingPortFails()
        {
            var scale = new ScaleConnector(null);
            Assert.False(scale.Connect(_scaleSide + "-none", true));
            Assert.False(scale.IsConnected);
        }
    }
}
