/*
 * Drives HuginConnector through the IPosConnector interface against a TCP listener on the loopback
 * address that each test opens on a fresh port. The constructor starts the listener and keeps
 * accepting connections in the background. It then calls Init before StartPair, and StartPair must
 * succeed for any test to run. Tests cover failed pairing, department and tax setup, sales with
 * discounts and mixed payments, refused requests, X and Z reports, and voiding. Where a test needs
 * an open or part-paid receipt, it reaches the printer directly through Printer.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Telbetra.Pos.BaseLibrary;
using Telbetra.Pos.BaseLibrary.Models;
using Telbetra.PosLibrary.Hugin;
using Xunit;

namespace Zensaro.Tests
{
    /// <summary>
    /// HuginConnector through IPosConnector, against the printer stand-in reached over a real TCP
    /// listener on 127.0.0.1.
    /// </summary>
    [Collection("Hugin")]
    public class HuginConnectorTests : IDisposable
    {
        /// <summary>
        /// Port 0 lets the system pick a free port, which the constructor reads back from
        /// LocalEndpoint.
        /// </summary>
        private readonly TcpListener _printerPort = new TcpListener(IPAddress.Loopback, 0);
        private readonly HuginConnector _hugin = new HuginConnector();
        private readonly IPosConnector _pos;
        private readonly int _port;

        public HuginConnectorTests()
        {
            _printerPort.Start();
            _port = ((IPEndPoint)_printerPort.LocalEndpoint).Port;
            // The accept loop is never awaited and runs for the life of the listener, so every
            // connection attempt from the connector is answered.
            Task.Run(async () => { while (true) await _printerPort.AcceptTcpClientAsync(); });
            _pos = _hugin;
            // Init, given a logger built on null, has to run before StartPair.
            _pos.Init(new HspLogger(null));
            Assert.True(_pos.StartPair("127.0.0.1", _port, "FT40042211"));
        }

        public void Dispose() => _printerPort.Stop();

        /// <summary>
        /// Builds a receipt whose total is 30: the first line is 2 x 10 less 10 % (18), the second
        /// is 15, and 3 comes off the document; callers supply the payments.
        /// </summary>
        private static DocumentRequest Sale(params PaymentItem[] payments) => new DocumentRequest
        {
            DocType = OkcDocumentTypes.FIS,
            DocumentId = 7,
            Items = new List<DocumentItem>
            {
                new DocumentItem { Departmant = 1, Name = "çay", Quantity = 2, Price = 10m,
                    Discount = new DocumentItemDiscount { Type = OkcDiscountTypes.PERCENT, Percentage = 10 } },
                new DocumentItem { Departmant = 2, Name = "simit", Quantity = 1, Price = 15m }
            },
            Discount = new DocumentItemDiscount { Type = OkcDiscountTypes.VALUE, Amount = 3m },
            Payments = new List<PaymentItem>(payments)
        };

        [Fact]
        public void PairingFailsAtAnAddressWhereNoPrinterListens()
        {
            var other = new HuginConnector();
            other.Init(new HspLogger(null));
            // A fresh connector aimed at a port from StandIns.FreePort must report failure and
            // leave Connection null instead of holding a half-open link.
            Assert.False(other.StartPair("127.0.0.1", StandIns.FreePort(), "FT40042211"));
            Assert.Null(other.Connection);
        }

        [Fact]
        public void PingAnswersWhileThePrinterIsIdle()
        {
            Assert.True(_pos.Ping());
        }

        [Fact]
        public void DepartmentsAreWrittenAgainstTheMatchingTaxSlot()
        {
            Assert.True(_pos.SetDepartments(new OkcDepartmantList
            {
                Items = new List<OkcDepartmantItem>
                {
                    new OkcDepartmantItem { Name = "KDV20", TaxRate = 20 },
                    new OkcDepartmantItem { Name = "KDV10", TaxRate = 10 }
                }
            }));

            var taxes = _pos.GetTaxes();
            var departments = _pos.GetDepartments();

            // Taxes come back ordered 0, 1, 10, 20, so counting from zero the 20 % department
            // takes index 3 and the 10 % one takes index 2.
            Assert.Equal(new decimal[] { 0, 1, 10, 20 }, taxes.Items.ConvertAll(t => t.Rate));
            Assert.Equal("KDV20", departments.Items[0].Name);
            Assert.Equal(3, departments.Items[0].TaxIndex);
            Assert.Equal(2, departments.Items[1].TaxIndex);
        }

        [Fact]
        public void SalesReceiptWithDiscountsAndCashAndCardIsPrintedAndNumbered()
        {
            // 2 x 10 less 10 % = 18, plus 15, less 3 on the total = 30.
            var result = _pos.CreateDocument(Sale(
                new PaymentItem { DocumentPaymentId = 1, Type = PaymentTypes.CASH, Amount = 20m },
                new PaymentItem { DocumentPaymentId = 2, Type = PaymentTypes.CREDIT, Amount = 10m }));

            Assert.True(result.Success, result.ErrorMsg);
            Assert.False(string.IsNullOrEmpty(result.FisNo));
            Assert.False(string.IsNullOrEmpty(result.Zno));
            Assert.NotEqual(DateTime.MinValue, result.Time);
            Assert.Equal(new decimal[] { 20m, 10m }, result.Payments.ConvertAll(p => p.PaidTotal));
            Assert.True(_pos.Ping());

            // Each discount is taken once, so 29.99 is short and the printer keeps the receipt
            // open until the rest is paid.
            Assert.False(_pos.CreateDocument(Sale(new PaymentItem { Type = PaymentTypes.CASH, Amount = 29.99m })).Success);
            // Pays the missing 0.01 straight through Printer and then voids, so the printer is
            // idle again for the Ping check.
            _hugin.Printer.PrintPayment((int)PaymentTypes.CASH, 0, 0.01m);
            Assert.True(_pos.VoidDocument());
            Assert.True(_pos.Ping());
        }

        [Fact]
        public void RequestsThePrinterCannotTakeAreRefusedBeforePrinting()
        {
            var withDescription = Sale(new PaymentItem { Type = PaymentTypes.CASH, Amount = 30m });
            withDescription.Discount.Description = "kampanya";
            var twoCards = Sale(new PaymentItem { Type = PaymentTypes.CREDIT, Amount = 15m },
                new PaymentItem { Type = PaymentTypes.CREDIT, Amount = 15m });
            var zeroPercent = Sale(new PaymentItem { Type = PaymentTypes.CASH, Amount = 30m });
            zeroPercent.Items[0].Discount.Percentage = 0;
            var refund = Sale();
            refund.DocType = OkcDocumentTypes.IADE_FISI;
            var barcodeNotFirst = Sale(new PaymentItem { Type = PaymentTypes.CASH, Amount = 30m });
            barcodeNotFirst.FooterMessages = new List<MessageItem>
            {
                new MessageItem { MsgType = MessageTypes.TEXT, Text = "teşekkürler" },
                new MessageItem { MsgType = MessageTypes.BARCODE, Text = "123" }
            };

            // Each message is matched in full, and each request breaks one rule checked before
            // printing: a document discount description, two card payments, a zero line
            // percentage, a refund document, and a barcode after another footer message.
            Assert.Equal("İndirim açıklaması desteklenmiyor.", _pos.CreateDocument(withDescription).ErrorMsg);
            Assert.Equal("Birden fazla kredi kartı ile ödeme desteklenmiyor.", _pos.CreateDocument(twoCards).ErrorMsg);
            Assert.Equal("Yüzdesel satır indirimi varken indirim değeri 0 olamaz.", _pos.CreateDocument(zeroPercent).ErrorMsg);
            Assert.Equal("İade fişi işlemi desteklenmiyor.", _pos.CreateDocument(refund).ErrorMsg);
            Assert.Equal("Barkod ilk kullanıcı mesajı olmalıdır.", _pos.CreateDocument(barcodeNotFirst).ErrorMsg);
        }

        [Fact]
        public void ZReportStartsTheNextZNumber()
        {
            var before = _pos.CreateDocument(Sale(new PaymentItem { Type = PaymentTypes.CASH, Amount = 30m }));

            // An X and a Z report run between the two sales, and together they raise the Z number
            // by exactly one while the receipt number restarts at 1.
            Assert.True(_pos.SendXReport(null));
            Assert.True(_pos.SendZReport(null));

            var after = _pos.CreateDocument(Sale(new PaymentItem { Type = PaymentTypes.CASH, Amount = 30m }));
            Assert.Equal(int.Parse(before.Zno) + 1, int.Parse(after.Zno));
            Assert.Equal("1", after.FisNo);
        }

        [Fact]
        public void VoidDocumentCancelsAnOpenReceiptAndDrawerOpens()
        {
            // Opening a header through Printer leaves a receipt open, which makes Ping report
            // false until VoidDocument cancels it.
            _hugin.Printer.PrintDocumentHeader();
            Assert.False(_pos.Ping());

            Assert.True(_pos.VoidDocument());
            Assert.True(_pos.Ping());
            Assert.True(_pos.OpenDrawer());
        }
    }
}
