/*
 * Tests the Pavo payment device connection two ways, through the IPosConnector interface and
 * through the kiosk's PavoClient, each against a PavoDevice process reached over HTTPS on
 * loopback. PavoDeviceFixture starts that process once per test class with a fixed serial and
 * kills it when the class finishes, so every test in a class shares one device and whatever sales
 * it has recorded. PavoConnectorTests pairs a fresh connector in its constructor before each test,
 * so pairing is a precondition of every test there. The tests check sales, refunds, account
 * collections, bank lists and reports, along with the error text the device returns for bad
 * requests.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Telbetra.Pos.BaseLibrary;
using Telbetra.Pos.BaseLibrary.Models;
using Telbetra.PosLibrary.Pavo;
using Xunit;

namespace Zensaro.Tests
{
    /// <summary>
    /// Shared through IClassFixture, so the device process lives for all tests of a class and is
    /// disposed after the last one.
    /// </summary>
    public class PavoDeviceFixture : IDisposable
    {
        /// <summary>
        /// The serial the device process is started with; pairing succeeds only when the client
        /// names this serial, as the refused-pairing tests show.
        /// </summary>
        public const string Serial = "PAV860024965";
        /// <summary>
        /// Picked once per fixture, so the process and every client in the class use the same port.
        /// </summary>
        public readonly int Port = StandIns.FreePort();
        private readonly Process _device;

        public PavoDeviceFixture()
        {
            // StartDotnet returns only after the port accepts TCP connections, so tests never race
            // the device's startup.
            _device = StandIns.StartDotnet("PavoDevice", Port, $"--urls https://127.0.0.1:{Port} --serial {Serial}");
        }

        public void Dispose() => StandIns.Stop(_device);
    }

    /// <summary>
    /// PavoConnector through IPosConnector, against the Pavo device stand-in over HTTPS.
    /// </summary>
    public class PavoConnectorTests : IClassFixture<PavoDeviceFixture>
    {
        /// <summary>
        /// xUnit builds a new test-class instance per test, so each test gets its own connector,
        /// paired again by the constructor below.
        /// </summary>
        private readonly IPosConnector _pos = new PavoConnector();
        private readonly PavoDeviceFixture _device;

        public PavoConnectorTests(PavoDeviceFixture device)
        {
            _device = device;
            _pos.Init(new HspLogger(null), "Zensaro", "1.0");
            // An assert in the constructor fails every test in the class if pairing with the
            // matching serial breaks.
            Assert.True(_pos.StartPair("127.0.0.1", device.Port, PavoDeviceFixture.Serial));
        }

        [Fact]
        public void PairingIsRefusedForAnotherSerialNumber()
        {
            // A second connector, initialised through the logger-only Init overload and never
            // paired, so the refusal comes from the serial alone.
            var other = new PavoConnector();
            other.Init(new HspLogger(null));
            Assert.False(other.StartPair("127.0.0.1", _device.Port, "PAV000000000"));
        }

        [Fact]
        public void SaleWithDiscountAndCashAndCardGetsItsDocument()
        {
            // The payments add up to the document total: 2 × 10 less 10% is 18, plus 15 is 33,
            // less the 3 off the whole document is 30, paid as 20 cash and 10 by card at bank 62.
            var result = _pos.CreateDocument(new DocumentRequest
            {
                DocType = OkcDocumentTypes.FIS,
                DocumentId = 3,
                Items = new List<DocumentItem>
                {
                    new DocumentItem { Name = "çay", Quantity = 2, Price = 10m, TaxRate = 10,
                        Discount = new DocumentItemDiscount { Type = OkcDiscountTypes.PERCENT, Percentage = 10 } },
                    new DocumentItem { Name = "simit", Quantity = 1, Price = 15m, TaxRate = 1 }
                },
                Discount = new DocumentItemDiscount { Type = OkcDiscountTypes.VALUE, Amount = 3m },
                Payments = new List<PaymentItem>
                {
                    new PaymentItem { Type = PaymentTypes.CASH, Amount = 20m },
                    new PaymentItem { Type = PaymentTypes.CREDIT, Amount = 10m, BankaId = 62 }
                },
                FooterMessages = new List<MessageItem> { new MessageItem { MsgType = MessageTypes.TEXT, Text = "iyi günler" } }
            });

            Assert.True(result.Success, result.ErrorMsg);
            // The connector gives back the caller's DocumentId unchanged.
            Assert.Equal(3, result.DocumentId);
            // Both numbers must be filled in; the refund test later uses FaturaNo to find this
            // kind of sale.
            Assert.False(string.IsNullOrEmpty(result.SaleNumber));
            Assert.False(string.IsNullOrEmpty(result.FaturaNo));

            // 1.5 kg at 10 is 15, so 14 is short.
            var weighed = _pos.CreateDocument(new DocumentRequest
            {
                DocType = OkcDocumentTypes.FIS,
                Items = new List<DocumentItem> { new DocumentItem { Name = "peynir", Quantity = 1.5m, Price = 10m } },
                Payments = new List<PaymentItem> { new PaymentItem { Type = PaymentTypes.CASH, Amount = 14m } }
            });
            // Only the start of the message is fixed, so the text after it can change without
            // failing the test.
            Assert.StartsWith("Ödeme eksik", weighed.ErrorMsg);
        }

        [Fact]
        public void CardPaymentNeedsABankTheDeviceKnows()
        {
            // Bank 99 is not among the banks the device reports (62 and 64, per the bank-list
            // test), so the card payment has no terminal.
            var result = _pos.CreateDocument(new DocumentRequest
            {
                DocType = OkcDocumentTypes.FIS,
                Items = new List<DocumentItem> { new DocumentItem { Name = "su", Quantity = 1, Price = 5m } },
                Payments = new List<PaymentItem> { new PaymentItem { Type = PaymentTypes.CREDIT, Amount = 5m, BankaId = 99 } }
            });

            Assert.False(result.Success);
            // The exact message is asserted, so any change to its wording in the connector fails
            // this test.
            Assert.Equal("PAVO Banka terminali bulunamadı!", result.ErrorMsg);
        }

        [Fact]
        public void RefundVoidsTheEarlierSaleByInvoiceNumber()
        {
            var sale = _pos.CreateDocument(new DocumentRequest
            {
                DocType = OkcDocumentTypes.FIS,
                Items = new List<DocumentItem> { new DocumentItem { Name = "su", Quantity = 1, Price = 5m } },
                Payments = new List<PaymentItem> { new PaymentItem { Type = PaymentTypes.CASH, Amount = 5m } }
            });

            // The refund carries no items or payments; the earlier sale is found through its
            // FaturaNo alone, with Iptal set.
            var refund = _pos.CreateDocument(new DocumentRequest
            {
                DocType = OkcDocumentTypes.IADE_FISI,
                IadeFisi = new DocumentIadeFisi { PavoFaturaNo = sale.FaturaNo, Iptal = true }
            });
            // Same request shape with an invoice number the device has never issued.
            var unknown = _pos.CreateDocument(new DocumentRequest
            {
                DocType = OkcDocumentTypes.IADE_FISI,
                IadeFisi = new DocumentIadeFisi { PavoFaturaNo = "YOK" }
            });

            Assert.True(refund.Success, refund.ErrorMsg);
            // A successful refund gets its own invoice number instead of reusing the sale's.
            Assert.NotEqual(sale.FaturaNo, refund.FaturaNo);
            Assert.False(unknown.Success);
        }

        [Fact]
        public void AccountCollectionTakesNoItems()
        {
            // Only the collection details and a cash payment are set; Items stays null.
            var collection = new DocumentRequest
            {
                DocType = OkcDocumentTypes.CARIHESAP_TAHSILAT,
                PavoCariTahsilat = new DocumentPavoCariTahsilat { Description = "cari", FaturaNo = "F1", FaturaTarihi = DateTime.Today },
                Payments = new List<PaymentItem> { new PaymentItem { Type = PaymentTypes.CASH, Amount = 50m } }
            };

            Assert.True(_pos.CreateDocument(collection).Success);

            // An empty list, not null, is enough to be refused, so the check is on Items being
            // present, not on it having entries.
            collection.Items = new List<DocumentItem>();
            Assert.Equal("Ürün gönderilemez", _pos.CreateDocument(collection).ErrorMsg);
        }

        [Fact]
        public void BankAndMealCardListsComeFromThePairedDevice()
        {
            // The order matters: the device must list bank 62 before 64.
            Assert.Equal(new[] { 62, 64 }, _pos.GetBankList().Items.ConvertAll(b => b.BankaId));
            Assert.Equal("Yemek Kartı", _pos.GetYemekList().Items[0].Name);
        }

        [Fact]
        public void ReportsEndOfDayAndReboot()
        {
            // Run in this order against the shared device, each passing null where a parameter is
            // allowed.
            Assert.True(_pos.SendXReport(null));
            Assert.True(_pos.SendZReport(null));
            Assert.True(_pos.SendEndOfDay());
            Assert.True(_pos.Reboot());
        }
    }
    /// <summary>
    /// The kiosk's own PavoClient against the same device stand-in.
    /// </summary>
    public class KioskPavoClientTests : IClassFixture<PavoDeviceFixture>
    {
        private readonly PavoDeviceFixture _device;

        public KioskPavoClientTests(PavoDeviceFixture device) => _device = device;

        [Fact]
        public async System.Threading.Tasks.Task PairsSellsFindsTheSaleAndReports()
        {
            // The kiosk client takes the port as a string; pairing with a serial the device does
            // not have comes back with HasError set.
            Assert.True((await new Zensaro.Kiosk.ApiClients.PavoClient("127.0.0.1", _device.Port.ToString(), "PAV000000000").Pairing()).HasError);
            var client = new Zensaro.Kiosk.ApiClients.PavoClient("127.0.0.1", _device.Port.ToString(), PavoDeviceFixture.Serial);
            Assert.False((await client.Pairing()).HasError);

            var sale = new Telbetra.PosLibrary.Pavo.Models.PavoInitiateSaleRequest
            {
                OrderNo = "K-1",
                AddedSaleItems = new List<Telbetra.PosLibrary.Pavo.Models.PavoAddedSaleItem>
                {
                    new Telbetra.PosLibrary.Pavo.Models.PavoAddedSaleItem { Name = "çay", ItemQuantity = 2, UnitPriceAmount = 10m }
                },
                PaymentInformations = new List<Telbetra.PosLibrary.Pavo.Models.PavoPaymentInformation>
                {
                    new Telbetra.PosLibrary.Pavo.Models.PavoPaymentInformation { Mediator = 1, Amount = 20m }
                }
            };
            // The same request is sent twice, first with true and then with false; the first
            // answer's TotalPrice is 2 × 10 = 20.
            var initiated = await client.StartSale(sale, true);
            Assert.False(initiated.HasError, initiated.Message);
            Assert.Equal(20m, initiated.Data.TotalPrice);
            var completed = await client.StartSale(sale, false);
            // Each call yields its own sale number.
            Assert.NotEqual(initiated.Data.SaleNumber, completed.Data.SaleNumber);

            // The lookup by sale number must return the sale the second call created, compared by
            // Id.
            var found = await client.GetSaleResult(new Zensaro.Kiosk.ApiClients.PovaModels.PavoGetSaleResultRequest { SaleNumber = completed.Data.SaleNumber });
            Assert.Equal(completed.Data.Id, found.Data.Id);
            Assert.True((await client.GetSaleResult(new Zensaro.Kiosk.ApiClients.PovaModels.PavoGetSaleResultRequest { SaleNumber = "YOK" })).HasError);

            // CreateReport takes the report name as a string, and the text of an X report starts
            // with this heading.
            Assert.StartsWith("X RAPORU", (await client.CreateReport("XReport")).Data.ReportResult);
        }
    }
}
