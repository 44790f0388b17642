/*
 * Runs IngenicoConnector against a helper process started from the build output, with one fixture
 * shared by every test in the class. The fixture opens a loopback TCP listener that accepts
 * connections and closes them at once. It then copies gmp_example.xml over gmp.xml, starts the
 * helper with the listener's address, and calls Init. Each test instance pairs through
 * StartPair_Ingenico before it runs. Tests that change gmp.xml or leave a receipt open restore
 * things, since later tests share the same helper and file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Xml;
using Telbetra.Pos.BaseLibrary;
using Telbetra.Pos.BaseLibrary.Models;
using Telbetra.PosLibrary.Ingenico;
using Xunit;

namespace Zensaro.Tests
{
    /// <summary>
    /// Starts the Ingenico helper from the build output, as the kiosk does, with gmp.xml pointing
    /// at a TCP listener that stands for the device's address.
    /// </summary>
    public class IngenicoFixture : IDisposable
    {
        public readonly TcpListener Device = new TcpListener(IPAddress.Loopback, 0);
        public readonly IngenicoConnector Connector = new IngenicoConnector();

        public IngenicoFixture()
        {
            Device.Start();
            // Connections are accepted and closed straight away, so the address only has to answer
            // a connect.
            Task.Run(async () => { while (true) (await Device.AcceptTcpClientAsync()).Close(); });
            // The relative file names used next then resolve against the build output rather than
            // the runner's working directory.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            File.Copy("gmp_example.xml", "gmp.xml", true);
            // Init connects while the helper is still starting.
            Connector.StartIngenicoServer("127.0.0.1", Port.ToString());
            Connector.Init(new HspLogger(null));
        }

        /// <summary>
        /// This is the port the system assigned to the listener, and gmp.xml is restored to it
        /// after a test points the file elsewhere.
        /// </summary>
        public int Port => ((IPEndPoint)Device.LocalEndpoint).Port;

        /// <summary>The helper stops when its pipe client goes, which is when this test run ends.</summary>
        public void Dispose() => Device.Stop();
    }

    /// <summary>
    /// IngenicoConnector as the kiosk calls it, through the real helper process and the GMP
    /// stand-in compiled into it.
    /// </summary>
    [Collection("Ingenico")]
    public class IngenicoConnectorTests : IClassFixture<IngenicoFixture>
    {
        private readonly IngenicoFixture _fixture;
        private readonly IngenicoConnector _ingenico;

        public IngenicoConnectorTests(IngenicoFixture fixture)
        {
            _fixture = fixture;
            _ingenico = fixture.Connector;
            // Every test starts paired; a failed pairing fails the test here, before its body
            // runs.
            Assert.True(_ingenico.StartPair_Ingenico());
        }

        /// <summary>
        /// Totals 29.25: 2 x 10 less a 2.50 line discount that carries a description, plus 15, then
        /// 10 % off the document.
        /// </summary>
        private static DocumentRequest Sale(params PaymentItem[] payments) => new DocumentRequest
        {
            DocType = OkcDocumentTypes.FIS,
            DocumentId = 12,
            Items = new List<DocumentItem>
            {
                new DocumentItem { Departmant = 1, Name = "çay", Quantity = 2, Price = 10m,
                    Discount = new DocumentItemDiscount { Type = OkcDiscountTypes.VALUE, Amount = 2.5m, Description = "kampanya" } },
                new DocumentItem { Departmant = 2, Name = "simit", Quantity = 1, Price = 15m }
            },
            Discount = new DocumentItemDiscount { Type = OkcDiscountTypes.PERCENT, Percentage = 10 },
            Payments = new List<PaymentItem>(payments)
        };

        /// <summary>
        /// Rewrites only the Port element under INTERFACE and saves the file in place;
        /// SelectSingleNode returns null and the assignment throws if that element is missing.
        /// </summary>
        private static void SetGmpPort(int port)
        {
            var doc = new XmlDocument();
            doc.Load("gmp.xml");
            doc.SelectSingleNode("//INTERFACE/Port").InnerText = port.ToString();
            doc.Save("gmp.xml");
        }

        [Fact]
        public void PairsOnlyWithTheDeviceAddressInGmpXml()
        {
            Assert.True(_ingenico.Ping());
            // Points gmp.xml at a port from StandIns.FreePort while the helper keeps running, so
            // the failures that follow come from the address in the file alone.
            SetGmpPort(StandIns.FreePort());
            try
            {
                Assert.False(_ingenico.StartPair_Ingenico());
                Assert.False(_ingenico.Ping());
                Assert.Null(_ingenico.GetDepartments());
            }
            finally
            {
                // The finally block restores the fixture's port even when an assert fails, because
                // every later test pairs through the same file.
                SetGmpPort(_fixture.Port);
            }
            Assert.True(_ingenico.StartPair_Ingenico());
            Assert.True(_ingenico.Ping());
        }

        [Fact]
        public void DepartmentsAreWrittenWithTheTaxOfTheirRate()
        {
            var taxes = _ingenico.GetTaxes();
            // The device reports eight tax entries; the asserts below rely on one at 10 % and one
            // at 20 %.
            Assert.Equal(8, taxes.Items.Count);
            Assert.Contains(taxes.Items, t => t.Rate == 10);

            Assert.True(_ingenico.SetDepartments(new OkcDepartmantList
            {
                Items = new List<OkcDepartmantItem> { new OkcDepartmantItem { Name = "GIDA", TaxRate = 10 }, new OkcDepartmantItem { Name = "TEKEL", TaxRate = 20, YemekCeki = true } }
            }));
            // A rate of 18 is expected to be refused, and the list read back afterwards still
            // begins with the two departments from the first call.
            Assert.False(_ingenico.SetDepartments(new OkcDepartmantList
            {
                Items = new List<OkcDepartmantItem> { new OkcDepartmantItem { Name = "KDV18", TaxRate = 18 } }
            }));
            var departments = _ingenico.GetDepartments().Items;
            // Twelve departments come back in all, with the two written ones first, and the second
            // one is bound to the index of the 20 % tax.
            Assert.Equal(12, departments.Count);
            Assert.Equal(("GIDA", 10m, false), (departments[0].Name, departments[0].TaxRate, departments[0].YemekCeki));
            Assert.Equal(("TEKEL", 20m, true), (departments[1].Name, departments[1].TaxRate, departments[1].YemekCeki));
            Assert.Equal(taxes.Items.Find(t => t.Rate == 20).Index, departments[1].TaxIndex);
        }

        [Fact]
        public void ListsTheDevicesBankAndMealCardApplications()
        {
            // The bank entry must match both its name and its BankaId, while the meal card list is
            // checked by name only.
            Assert.Contains(_ingenico.GetBankList().Items, b => b.Name == "GARANTI" && b.BankaId == 62);
            Assert.Contains(_ingenico.GetYemekList().Items, b => b.Name == "SODEXO");
        }

        [Fact]
        public void SaleWithDiscountsIsPaidInCashAndByCard()
        {
            // (2 x 10.00 - 2.50 + 15.00) less 10 % is 29.25.
            var response = _ingenico.CreateDocument(Sale(new PaymentItem { Type = PaymentTypes.CASH, Amount = 10m, DocumentPaymentId = 1 },
                new PaymentItem { Type = PaymentTypes.CREDIT, Amount = 19.25m, BankaId = 62, DocumentPaymentId = 2 }));
            // The second argument shows the connector's error message if the sale fails.
            Assert.True(response.Success, response.ErrorMsg);
            Assert.Equal(12, response.DocumentId);
            Assert.False(string.IsNullOrEmpty(response.Zno));
            Assert.True(int.Parse(response.FisNo) > 0);
            // Duration makes the check hold whichever side of now the device clock falls, within
            // one minute.
            Assert.True((DateTime.Now - response.Time).Duration() < TimeSpan.FromMinutes(1));
            Assert.Equal((PaymentTypes.CASH, 10m, 1), (response.Payments[0].Type, response.Payments[0].PaidTotal, response.Payments[0].DocumentPaymentId));
            var card = response.Payments[1];
            Assert.Equal((PaymentTypes.CREDIT, PaymentSubTypes.SALE, 19.25m, "GARANTI"), (card.Type, card.SubType, card.PaidTotal, card.BankName));
            Assert.False(string.IsNullOrEmpty(card.Rrn));

            var next = _ingenico.CreateDocument(Sale(new PaymentItem { Type = PaymentTypes.CASH, Amount = 50m }));
            Assert.True(next.Success);
            Assert.Equal(int.Parse(response.FisNo) + 1, int.Parse(next.FisNo));
        }

        [Fact]
        public void CardOverpaymentIsRefusedAndTheReceiptVoided()
        {
            // With no retries the refused card is tried once.
            var request = Sale(new PaymentItem { Type = PaymentTypes.CREDIT, Amount = 40m });
            request.PaymentRetryCounter = 0;
            // Runs on the thread pool and waits at most 30 seconds, so a hang in the card step
            // fails the test rather than blocking the run.
            var refused = Task.Run(() => _ingenico.CreateDocument(request));
            Assert.True(refused.Wait(TimeSpan.FromSeconds(30)));
            var response = refused.Result;
            Assert.False(response.Success);
            // No payment is reported for the refused card, and the cash sale after it succeeds, so
            // the refused receipt did not stay open.
            Assert.Empty(response.Payments);
            Assert.True(_ingenico.CreateDocument(Sale(new PaymentItem { Type = PaymentTypes.CASH, Amount = 30m })).Success);
        }

        [Fact]
        public void UnderpaidReceiptStaysOpenUntilItIsVoided()
        {
            // Five against 29.25 leaves the receipt open, and the X report is refused while it is.
            var response = _ingenico.CreateDocument(Sale(new PaymentItem { Type = PaymentTypes.CASH, Amount = 5m }));
            Assert.False(response.Success);
            Assert.False(_ingenico.SendXReport(new OkcZFisBilgi { Password = "0000" }));
            Assert.True(_ingenico.VoidDocument());
            Assert.True(_ingenico.CreateDocument(Sale(new PaymentItem { Type = PaymentTypes.CASH, Amount = 30m })).Success);
        }

        public static IEnumerable<object[]> RefusedRequests()
        {
            // Builds a fully paid cash sale and applies one change, so each case breaks only the
            // rule named by its message fragment.
            DocumentRequest With(Action<DocumentRequest> change)
            {
                var request = Sale(new PaymentItem { Type = PaymentTypes.CASH, Amount = 30m });
                change(request);
                return request;
            }
            yield return new object[] { With(r => r.Items[0].Discount = new DocumentItemDiscount { Type = OkcDiscountTypes.PERCENT, Percentage = 5, Description = "x" }), "Yüzdesel satır indirimi varken indirim açıklaması" };
            yield return new object[] { With(r => r.Items[0].Discount = new DocumentItemDiscount { Type = OkcDiscountTypes.PERCENT }), "Yüzdesel satır indirimi varken indirim değeri 0" };
            // The first line's discount is the VALUE one from Sale, so this sets its amount to
            // zero.
            yield return new object[] { With(r => r.Items[0].Discount.Amount = 0), "Tutarsal satır indirimi" };
            yield return new object[] { With(r => r.Discount.Description = "x"), "Yüzdesel dip indirimi varken indirim açıklaması" };
            yield return new object[] { With(r => r.Discount.Percentage = 0), "Yüzdesel dip indirimi varken indirim değeri 0" };
            yield return new object[] { With(r => r.Discount = new DocumentItemDiscount { Type = OkcDiscountTypes.VALUE }), "Tutarsal dip indirimi" };
            // Only the document type changes; the discounts from Sale stay on the request.
            yield return new object[] { With(r => r.DocType = OkcDocumentTypes.GIDERPUSULASI), "Gider pusulasında indirim olamaz" };
            yield return new object[] { With(r => r.FooterMessages = new List<MessageItem> { new MessageItem { MsgType = MessageTypes.LINE } }), "boşluk, çizgi" };
        }

        [Theory]
        [MemberData(nameof(RefusedRequests))]
        public void HelperRefusesADocumentBeforeItReachesTheDevice(DocumentRequest request, string message)
        {
            var response = _ingenico.CreateDocument(request);
            Assert.False(response.Success);
            // Contains matches a fragment of the message, and a null Zno shows the device never
            // numbered the document.
            Assert.Contains(message, response.ErrorMsg);
            Assert.Null(response.Zno);
        }

        [Fact]
        public void ZReportStartsANewDayAndTheOtherReportsRun()
        {
            var before = _ingenico.CreateDocument(Sale(new PaymentItem { Type = PaymentTypes.CASH, Amount = 30m }));
            // The copy and report calls take the Z number and receipt number of the sale just
            // printed.
            var z = new OkcZFisBilgi { Password = "0000", ZNo = int.Parse(before.Zno), FisNo = int.Parse(before.FisNo) };
            Assert.True(_ingenico.LastCopy());
            Assert.True(_ingenico.LastFisCopy(z));
            Assert.True(_ingenico.SendXReport(z));
            Assert.True(_ingenico.SendEkuReport(z));
            Assert.True(_ingenico.SendEkuOzetReport(z));
            Assert.True(_ingenico.LoadParams());
            Assert.True(_ingenico.OpenDrawer());
            // The Z report runs last because it starts a new day; the sale after it has Z number
            // plus one and receipt number 1.
            Assert.True(_ingenico.SendZReport(z));

            var after = _ingenico.CreateDocument(Sale(new PaymentItem { Type = PaymentTypes.CASH, Amount = 30m }));
            Assert.Equal((int.Parse(before.Zno) + 1, "1"), (int.Parse(after.Zno), after.FisNo));
        }
    }
}
