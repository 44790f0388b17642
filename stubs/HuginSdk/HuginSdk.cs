// Stand-in for the Hugin compact fiscal printer's vendor library, which is not served anywhere.
// Only the members HuginConnector and PavoConnector call. TCPConnection opens a real TCP
// connection to the address it is given; the printer itself (status, VAT rates, departments, the
// open receipt with its items, adjustments and payments, receipt and Z numbers) is kept in memory
// and every reply is computed from that state.
// A reply is "errorCode|statusCode|errorMessage|param1|param2|...".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Hugin.POS.CompactPrinter.FP300.Server;

namespace Hugin.Common
{
    public enum IPProtocol { IPv4, IPv6 }

    public class DeviceInfo
    {
        public IPAddress IP { get; set; }
        public IPProtocol IPProtocol { get; set; }
        public string Brand { get; set; }
        public string Model { get; set; }
        public int Port { get; set; }
        public string TerminalNo { get; set; }
        public string Version { get; set; }
        public string SerialNum { get; set; }
    }

    public interface IConnection
    {
        bool IsOpen { get; }
        int BufferSize { get; set; }
        void Open();
        void Close();
        object ToObject();
    }

    public class TCPConnection : IConnection
    {
        private readonly string _ip;
        private readonly int _port;
        private TcpClient _client;

        public TCPConnection(string ip, int port)
        {
            _ip = ip;
            _port = port;
        }

        public bool IsOpen => _client != null && _client.Connected;
        public int BufferSize { get; set; } = 1024;

        public void Open()
        {
            _client = new TcpClient();
            var pending = _client.BeginConnect(_ip, _port, null, null);
            if (!pending.AsyncWaitHandle.WaitOne(10000))
                throw new SocketException((int)SocketError.TimedOut);
            _client.EndConnect(pending);
        }

        public void Close()
        {
            _client?.Close();
            _client = null;
        }

        public object ToObject() => _client;
    }
}

namespace Hugin.POS.CompactPrinter.FP300.Server
{
    public enum StatusCode
    {
        ST_IDLE = 0,
        ST_OPEN_SALE = 1,
        ST_SELLING = 2,
        ST_PAYMENT = 3,
        ST_IN_SERVICE = 4
    }
}

namespace Hugin.POS.CompactPrinter.FP300
{
    public interface ICompactPrinter
    {
        string FiscalRegisterNo { get; set; }
        int PrinterBufferSize { get; }
        bool Connect(object comm, Hugin.Common.DeviceInfo info);
        void SetCommObject(object comm);
        string CheckPrinterStatus();
        string PrintDocumentHeader();
        string PrintDocumentHeader(int type, string tcknVkn, string docNo, DateTime docDate);
        string PrintCurrentAccountCollectionDocumentHeader(string tcknVkn, string name, string docNo, DateTime docDate, decimal amount);
        string PrintDepartment(int deptId, decimal quantity, decimal price, string name, int weighable);
        string PrintAdjustment(int type, decimal amount, int percentage);
        string PrintSubtotal(bool print);
        string PrintPayment(int type, int index, decimal total);
        string GetEFTAuthorisation(decimal amount, int installment, string cardNumber);
        string VoidPayment(int index);
        string VoidEFTPayment(int acquirerId, int batch, int stan);
        string PrintRemarkLine(string[] lines);
        string PrintReceiptBarcode(int type, string barcode);
        string GetSalesInfo();
        string VoidReceipt();
        string CloseReceipt(bool slipCopy);
        string PrintXReport(int copy);
        string PrintZReport();
        string GetDepartment(int deptId);
        string SetDepartment(int deptId, string name, int vatId, decimal price, int weighable);
        string GetVATRate(int index);
        string SetVATRate(int index, decimal rate);
        string OpenDrawer();
    }

    public class CompactPrinter : ICompactPrinter
    {
        private class Line { public decimal Amount; }
        private class Payment { public int Type; public decimal Amount; public int Bank, Batch, Stan; }

        // The printer's memory, shared by every instance in the process as one device would be.
        private static readonly object Sync = new object();
        private static readonly decimal?[] VatRates = { 0, 1, 10, 20, null, null, null, null };
        private static readonly string[] DeptNames = { "DEPT1", "DEPT2", "DEPT3", "DEPT4", "DEPT5", "DEPT6", "DEPT7", "DEPT8" };
        private static readonly int[] DeptVat = { 1, 2, 3, 4, 1, 2, 3, 4 };
        private static StatusCode _status = StatusCode.ST_IDLE;
        private static readonly List<Line> Lines = new List<Line>();
        private static readonly List<Payment> Payments = new List<Payment>();
        private static decimal _totalAdjustment;
        private static int _receiptNo = 1, _zNo = 1, _stan = 1;
        private static string _docType = "";

        private object _comm;

        public string FiscalRegisterNo { get; set; }
        public int PrinterBufferSize => 1024;

        private bool Online => _comm is TcpClient tcp && tcp.Connected;

        public bool Connect(object comm, Hugin.Common.DeviceInfo info)
        {
            _comm = comm;
            return Online && info != null;
        }

        public void SetCommObject(object comm) => _comm = comm;

        private static string Reply(int error, string message, params object[] values)
        {
            var parts = new List<string> { error.ToString(), ((int)_status).ToString(), message ?? "" };
            parts.AddRange(values.Select(v => Convert.ToString(v, CultureInfo.InvariantCulture)));
            return string.Join("|", parts);
        }

        private static string Ok(params object[] values) => Reply(0, "", values);

        private string Run(Func<string> action)
        {
            if (!Online)
                throw new System.IO.IOException("An existing connection was forcibly closed by the remote host");
            lock (Sync)
                return action();
        }

        private static decimal Total => Lines.Sum(l => l.Amount) + _totalAdjustment;
        private static decimal Paid => Payments.Sum(p => p.Amount);

        public string CheckPrinterStatus() => Run(() => Ok());

        private string Open(string docType)
        {
            if (_status != StatusCode.ST_IDLE)
                return Reply(2, "Fiş açık");
            Reset();
            _docType = docType;
            _status = StatusCode.ST_OPEN_SALE;
            return Ok(_receiptNo);
        }

        public string PrintDocumentHeader() => Run(() => Open("1"));

        public string PrintDocumentHeader(int type, string tcknVkn, string docNo, DateTime docDate) =>
            Run(() => tcknVkn == null || docNo == null ? Reply(7, "Eksik belge bilgisi") : Open(type.ToString()));

        public string PrintCurrentAccountCollectionDocumentHeader(string tcknVkn, string name, string docNo, DateTime docDate, decimal amount) =>
            Run(() =>
            {
                var resp = Open("4");
                if (_status == StatusCode.ST_OPEN_SALE)
                {
                    Lines.Add(new Line { Amount = amount });
                    _status = StatusCode.ST_SELLING;
                }
                return resp;
            });

        public string PrintDepartment(int deptId, decimal quantity, decimal price, string name, int weighable) => Run(() =>
        {
            if (_status != StatusCode.ST_OPEN_SALE && _status != StatusCode.ST_SELLING)
                return Reply(3, "Satış durumunda değil");
            if (deptId < 1 || deptId > 8 || quantity <= 0 || price < 0)
                return Reply(6, "Geçersiz satır");
            Lines.Add(new Line { Amount = Math.Round(quantity * price, 2) });
            _status = StatusCode.ST_SELLING;
            return Ok(Total);
        });

        public string PrintAdjustment(int type, decimal amount, int percentage) => Run(() =>
        {
            if (_status != StatusCode.ST_SELLING)
                return Reply(3, "Satış durumunda değil");
            var onTotal = _subtotalTaken;
            var baseAmount = onTotal ? Total : Lines.Last().Amount;
            // Type 3 takes the percentage of the line (or of the subtotal), type 2 the amount.
            var value = type == 3 ? Math.Round(baseAmount * percentage / 100m, 2) : amount;
            if (value <= 0 || value > baseAmount)
                return Reply(8, "Geçersiz indirim");
            if (onTotal) _totalAdjustment -= value; else Lines.Last().Amount -= value;
            return Ok(Total);
        });

        private static bool _subtotalTaken;

        public string PrintSubtotal(bool print) => Run(() =>
        {
            if (_status != StatusCode.ST_SELLING)
                return Reply(3, "Satış durumunda değil");
            _subtotalTaken = true;
            return Ok(Total);
        });

        private string Pay(Payment payment)
        {
            if (_status != StatusCode.ST_SELLING && _status != StatusCode.ST_PAYMENT)
                return Reply(3, "Satış durumunda değil");
            if (payment.Amount <= 0 || Paid >= Total)
                return Reply(9, "Geçersiz ödeme");
            Payments.Add(payment);
            _status = StatusCode.ST_PAYMENT;
            return null;
        }

        public string PrintPayment(int type, int index, decimal total) => Run(() =>
            Pay(new Payment { Type = type, Amount = total }) ?? Ok(Total - Paid));

        public string GetEFTAuthorisation(decimal amount, int installment, string cardNumber) => Run(() =>
        {
            var payment = new Payment { Type = 2, Amount = amount, Bank = 1, Batch = _zNo, Stan = _stan };
            var error = Pay(payment);
            if (error != null)
                return error;
            _stan++;
            // total, provision, line amount, installment, bank, card, issuer, acquirer, batch, stan, paid
            return Ok(Total, 100000 + payment.Stan, amount, installment, payment.Bank, "", 1, 1, payment.Batch, payment.Stan, amount);
        });

        public string VoidPayment(int index) => Run(() =>
        {
            if (index < 0 || index >= Payments.Count || Payments[index].Type == 2)
                return Reply(10, "Ödeme bulunamadı");
            Payments.RemoveAt(index);
            return Ok(Total - Paid);
        });

        public string VoidEFTPayment(int acquirerId, int batch, int stan) => Run(() =>
        {
            var payment = Payments.FirstOrDefault(p => p.Type == 2 && p.Bank == acquirerId && p.Batch == batch && p.Stan == stan);
            if (payment == null)
                return Reply(10, "Ödeme bulunamadı");
            Payments.Remove(payment);
            return Ok(Total - Paid);
        });

        public string PrintRemarkLine(string[] lines) => Run(() =>
            _status == StatusCode.ST_IDLE ? Reply(3, "Fiş açık değil") : Ok());

        public string PrintReceiptBarcode(int type, string barcode) => Run(() =>
            _status == StatusCode.ST_IDLE ? Reply(3, "Fiş açık değil") : string.IsNullOrEmpty(barcode) ? Reply(6, "Boş barkod") : Ok());

        public string GetSalesInfo() => Run(() =>
            _status == StatusCode.ST_IDLE ? Reply(3, "Fiş açık değil")
                : Ok(_receiptNo, _zNo, _docType, DateTime.Now.ToString("yyyy-MM-dd"), DateTime.Now.ToString("HH:mm")));

        private static void Reset()
        {
            Lines.Clear();
            Payments.Clear();
            _totalAdjustment = 0;
            _subtotalTaken = false;
            _status = StatusCode.ST_IDLE;
        }

        public string VoidReceipt() => Run(() =>
        {
            if (_status == StatusCode.ST_IDLE)
                return Reply(1, "Fiş açık değil");
            if (Payments.Count > 0)
                return Reply(3, "Ödeme yapılmış fiş iptal edilemez");
            Reset();
            _receiptNo++;
            return Ok(_receiptNo - 1);
        });

        public string CloseReceipt(bool slipCopy) => Run(() =>
        {
            if (_status == StatusCode.ST_IDLE)
                return Reply(1, "Fiş açık değil");
            if (Paid < Total)
                return Reply(11, "Ödeme eksik");
            Reset();
            _receiptNo++;
            return Ok(_receiptNo - 1);
        });

        public string PrintXReport(int copy) => Run(() =>
            _status != StatusCode.ST_IDLE ? Reply(2, "Fiş açık") : Ok(_zNo, _receiptNo - 1));

        public string PrintZReport() => Run(() =>
        {
            if (_status != StatusCode.ST_IDLE)
                return Reply(2, "Fiş açık");
            _zNo++;
            _receiptNo = 1;
            return Ok(_zNo - 1);
        });

        public string GetDepartment(int deptId) => Run(() =>
            deptId < 1 || deptId > 8 ? Reply(5, "Geçersiz departman") : Ok(DeptNames[deptId - 1], DeptVat[deptId - 1]));

        public string SetDepartment(int deptId, string name, int vatId, decimal price, int weighable) => Run(() =>
        {
            if (deptId < 1 || deptId > 8 || vatId < 1 || vatId > 8 || VatRates[vatId - 1] == null)
                return Reply(5, "Geçersiz departman");
            if (_status != StatusCode.ST_IDLE)
                return Reply(2, "Fiş açık");
            DeptNames[deptId - 1] = name;
            DeptVat[deptId - 1] = vatId;
            return Ok(deptId);
        });

        public string GetVATRate(int index) => Run(() =>
            index < 0 || index > 7 ? Reply(5, "Geçersiz KDV") : VatRates[index] == null ? Reply(112, "KDV tanımsız") : Ok(VatRates[index]));

        public string SetVATRate(int index, decimal rate) => Run(() =>
        {
            if (index < 0 || index > 7 || rate < 0 || rate > 100)
                return Reply(5, "Geçersiz KDV");
            VatRates[index] = rate;
            return Ok(index);
        });

        public string OpenDrawer() => Run(() => Ok());
    }
}
