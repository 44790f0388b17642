/*
 * Drives a fiscal compact printer over TCP through the printer library's ICompactPrinter, as one
 * implementation of IPosConnector. StartPair opens a TCPConnection, matches the device, sets the
 * fiscal register number and voids any receipt left open. It also stores the address so
 * CheckStatus can pair again once after a dropped connection. CreateDocument checks the request,
 * requires an idle printer, then prints the header, items, discounts and payments, then footer
 * messages, reads the sale info and closes the receipt, voiding it when a step fails. Every
 * printer reply is wrapped in CPResponse, where ErrorCode 0 means success and GetNextParam reads
 * the reply's fields in order. Department and VAT tables are read and written by their own
 * methods, and the remaining interface members throw NotSupportedException.
 */
using Hugin.Common;
using Hugin.POS.CompactPrinter.FP300;
using Hugin.POS.CompactPrinter.FP300.Server;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using Telbetra.Pos.BaseLibrary;
using Telbetra.Pos.BaseLibrary.Models;
using Telbetra.Pos.BaseLibrary.Utils;

namespace Telbetra.PosLibrary.Hugin
{
    /// <summary>
    /// Connection and Printer stay null until StartPair succeeds and are cleared again after a
    /// recognised connection error. Apart from Init, StartPair and SetFiscalId, the methods call
    /// Printer directly, so they expect a completed pairing.
    /// </summary>
    public class HuginConnector : IPosConnector
    {
        /// <summary>
        /// Set by Init. Every method logs through it, so Init has to run before any other call.
        /// </summary>
        private HspLogger _logger;
        public IConnection Connection = null;
        public ICompactPrinter Printer = null;
        /// <summary>
        /// Set to true only after a successful Connect in MatchExDevice and not reset here. It lets
        /// a later match reuse the existing Printer, but only while Printer is non-null;
        /// StartPair's failure path and IsAnyConnectionEx both null Printer, which forces a new
        /// Connect.
        /// </summary>
        public bool isMatchedBefore = false;
        /// <summary>
        /// Holds the last value accepted by SetFiscalId and stays empty until then.
        /// </summary>
        private string fiscalId = "";
        /// <summary>
        /// These three fields hold the arguments of the last successful StartPair. CheckStatus uses
        /// them to reconnect, and _serial is copied into every DocumentResponse as OkcSerialNo.
        /// </summary>
        private string _ip;
        private int _port;
        private string _serial;

        /// <summary>
        /// Only the logger is kept; appName and appVersiyon are not used by this connector.
        /// </summary>
        public void Init(HspLogger logger, string appName = null, string appVersiyon = null)
        {
            _logger = logger;
        }

        /// <summary>
        /// Returns the device's own status code when the query succeeds. An error reply or an
        /// exception yields ST_IN_SERVICE, which every caller treats as "not idle" and refuses to
        /// work with.
        /// </summary>
        private StatusCode CheckStatus(bool recursive = false)
        {
            try
            {
                var resp = new CPResponse(Printer.CheckPrinterStatus());
                if (resp.ErrorCode == 0)
                {
                    _logger.LogError(null, "Check: " + resp.EnumStatusCode.ToString() + " " + resp.StatusMessage);
                    return resp.EnumStatusCode;
                }
                else
                {
                    _logger.LogError(null, "Check hatası: " + resp.ErrorCode + " " + resp.ErrorMessage);
                    // An error reply is mapped to a non-idle status, so callers that compare
                    // against ST_IDLE stop instead of sending commands.
                    return StatusCode.ST_IN_SERVICE;
                }
            }
            catch (Exception ex)
            {
                // On a dropped connection the device is paired again once using the last stored
                // address and the retried check's result is returned; the recursive flag, which
                // StartPair's own checks pass too, stops a second reconnect attempt.
                if (!recursive && IsAnyConnectionEx(ex.Message))
                {
                    // IsAnyConnectionEx has already closed and cleared Connection and Printer at
                    // this point, and StartPair rebuilds both. If pairing fails, control falls
                    // through to the log and ST_IN_SERVICE below.
                    if (StartPair(_ip, _port, _serial))
                        return CheckStatus(true);
                }

                _logger.LogError(ex, "Check sırasında hata oluştu.");
                return StatusCode.ST_IN_SERVICE;
            }
        }

        /// <summary>
        /// Walks the host's DNS addresses and keeps the last IPv4 one it meets. It returns "?" when
        /// there is none.
        /// </summary>
        private string GetIPAddress()
        {
            string ip = "?";
            IPAddress[] addressList = Dns.GetHostEntry(Dns.GetHostName()).AddressList;
            foreach (IPAddress ipAddr in addressList)
            {
                if (ipAddr.AddressFamily == AddressFamily.InterNetwork)
                {
                    ip = ipAddr.ToString();
                }
            }
            // A "?" result makes IPAddress.Parse in MatchExDevice throw a FormatException, which
            // StartPair's catch turns into a failed pairing.
            return ip;
        }

        /// <summary>
        /// Pairs the printer library with the device over the already opened Connection, describing
        /// this host in a DeviceInfo. The parameter fiscalId hides the field of the same name;
        /// StartPair passes its serial here. When Connection is not open the method does nothing
        /// and returns.
        /// </summary>
        private void MatchExDevice(string fiscalId, int port)
        {
            // TerminalNo is left-padded with zeros to eight characters, so "1234" becomes
            // "00001234"; longer strings are kept as they are. Version is the last-write date of
            // the executing assembly in the current culture's short date format.
            DeviceInfo deviceinfo = new DeviceInfo
            {
                IP = IPAddress.Parse(GetIPAddress()),
                IPProtocol = IPProtocol.IPv4,
                Brand = "HUGIN",
                Model = "HUGIN COMPACT",
                Port = port,
                TerminalNo = fiscalId.PadLeft(8, '0'),
                Version = new FileInfo(Assembly.GetExecutingAssembly().Location).LastWriteTime.ToShortDateString()
            };
            deviceinfo.SerialNum = "ZENSARO";
            if (Connection.IsOpen)
            {
                // Repeat path: the device was already matched and the printer object survives, so
                // only the new connection object is handed over and Connect is skipped.
                if (isMatchedBefore && Printer != null)
                {
                    Printer.SetCommObject(Connection.ToObject());
                    return;
                }
                try
                {
                    // A fresh printer object is created for each full match, and the register
                    // number is set before Connect uses it.
                    Printer = new CompactPrinter();
                    Printer.FiscalRegisterNo = fiscalId;
                    if (!Printer.Connect(Connection.ToObject(), deviceinfo))
                    {
                        // A refused Connect becomes an exception so that StartPair's catch clears
                        // the connection and reports failure.
                        throw new OperationCanceledException("Eşleşme yapılamadı!");
                    }
                    else
                    {
                        // After Connect, the connection's buffer size is aligned with the size the
                        // printer reports, before the connection object is handed to the printer.
                        if (Printer.PrinterBufferSize != Connection.BufferSize)
                        {
                            Connection.BufferSize = Printer.PrinterBufferSize;
                        }
                        Printer.SetCommObject(Connection.ToObject());
                        isMatchedBefore = true;
                    }
                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Skips the first two characters and parses the rest as the register number, which has to
        /// fall in 1..99999999. For example "XY00001234" gives 1234 and is accepted, while "XY0"
        /// gives 0 and throws. A non-numeric or over-long tail throws from int.Parse, and a string
        /// shorter than two characters throws from Substring.
        /// </summary>
        public void SetFiscalId(string strId)
        {
            int registerNumber = int.Parse(strId.Substring(2));
            if (registerNumber == 0 || registerNumber > 99999999)
            {
                throw new Exception("Geçersiz mali numara.");
            }
            fiscalId = strId;

            // Keeps an already paired printer's register number in step with the accepted value.
            if (Printer != null)
                Printer.FiscalRegisterNo = fiscalId;
        }

        /// <summary>
        /// Drops any existing connection and builds a new one, then matches the device, sets the
        /// register number and voids a receipt left open. It returns true only when every step
        /// succeeds. Any exception closes and clears Connection and Printer and returns false, so a
        /// failed call leaves the connector unpaired and keeps the previously stored address.
        /// </summary>
        public bool StartPair(string ip, int port, string serial)
        {
            try
            {
                if (Connection != null)
                {
                    Connection.Close();
                    Connection = null;
                }
                // This is always true here, because the block above sets Connection to null.
                if (Connection == null)
                {
                    Connection = new TCPConnection(ip, port);

                    _logger.LogInfo("Bağlanıyor...");

                    Connection.Open();
                    // Matching comes before SetFiscalId, so the serial is given to the printer
                    // unchecked first. If SetFiscalId then rejects its format, the whole pairing
                    // fails in the catch below.
                    MatchExDevice(serial, port);
                    SetFiscalId(serial);
                    // The recursive flag keeps these checks from starting another StartPair. The
                    // status is queried again for the second branch. A receipt still open or in
                    // the middle of a sale is voided so that the next CreateDocument finds the
                    // printer idle.
                    if (CheckStatus(true) == StatusCode.ST_OPEN_SALE)
                    {
                        VoidDocument();
                    }
                    else if (CheckStatus(true) == StatusCode.ST_SELLING)
                    {
                        VoidDocument();
                    }
                    // The address is stored only after pairing worked, so CheckStatus always
                    // reconnects to the last working device.
                    _ip = ip;
                    _port = port;
                    _serial = serial;

                    _logger.LogInfo("Bağlandı.");
                    return true;
                }
            }
            catch (Exception ex)
            {
                Connection?.Close();
                Connection = null;
                Printer = null;
                _logger.LogInfo("StartHugin " + ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Prints one sale line on the item's department with quantity, price and the name after
        /// FixTurkishUpperCase, passing unit flag 0 when Unit is 0 and 1 otherwise. When the item
        /// has a discount, a line adjustment follows. Any error reply or exception returns false,
        /// which makes CreateDocument stop the item loop.
        /// </summary>
        private bool SendProduct(DocumentItem item)
        {
            try
            {
                var resp = new CPResponse(Printer.PrintDepartment(item.Departmant, item.Quantity, item.Price, item.Name.FixTurkishUpperCase(), item.Unit == 0 ? 0 : 1));
                if (resp.ErrorCode == 0)
                {
                    if (item.Discount != null)
                    {
                        // The adjustment type is 3 for a percentage discount and 2 for every other
                        // type. Both Amount and Percentage are passed, and the printer uses the
                        // one that fits the type.
                        var adjustmentType = item.Discount.Type == OkcDiscountTypes.PERCENT ? 3 : 2;
                        var resp2 = new CPResponse(Printer.PrintAdjustment(adjustmentType, item.Discount.Amount, item.Discount.Percentage));
                        if (resp2.ErrorCode == 0)
                        {
                            _logger.LogInfo("Ürün/hizmet indirimli yazdırıldı.");
                        }
                        else
                        {
                            _logger.LogError(null, "Ürün/hizmet indirimi hatası: " + resp2.ErrorCode + " " + resp2.ErrorMessage);
                            return false;
                        }
                    }
                    else
                    {
                        _logger.LogInfo("Ürün/hizmet yazdırıldı.");
                    }
                    return true;
                }
                else
                {
                    _logger.LogError(null, "Ürün/hizmet yazdırılamadı: " + resp.ErrorCode + " " + resp.ErrorMessage);
                    return false;
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Ürün/hizmet yazdırılırken bir hata oluştu.");
                return false;
            }
        }
        /// <summary>
        /// Sends one payment line with the numeric value of the payment type and the given index.
        /// On success it logs the first reply field.
        /// </summary>
        private bool PrintPayment(PaymentTypes payment, int index, decimal total)
        {
            try
            {
                var resp = new CPResponse(Printer.PrintPayment((int)payment, index, total));
                if (resp.ErrorCode == 0)
                {
                    _logger.LogInfo("Ödeme yazdırıldı. " + resp.GetNextParam());
                    return true;
                }
                else
                {
                    _logger.LogError(null, "Ödeme yazdırılamadı: " + resp.ErrorCode + " " + resp.ErrorMessage);
                    return false;
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Ödeme yazdırılırken bir hata oluştu.");
                return false;
            }
        }

        /// <summary>
        /// Asks the printer to run a card authorisation for the amount and installment count. On
        /// success the reply fields are read in a fixed order: total, provision id, line amount,
        /// installment, bank id, one unused field, issuer id, another unused field, batch, stan and
        /// paid amount. Only some of them are kept. Success is false on an error reply or an
        /// exception.
        /// </summary>
        private OkcPaymentResponse GetPayment(decimal amount, int installment)
        {
            var result = new OkcPaymentResponse();
            try
            {
                var resp = new CPResponse(Printer.GetEFTAuthorisation(amount, installment, string.Empty));
                if (resp.ErrorCode == 0)
                {
                    // Each field is parsed with TryParse, using the current culture for decimals.
                    // A field that does not parse leaves 0 in the result and does not fail the
                    // payment.
                    decimal.TryParse(resp.GetNextParam(), out decimal _total);
                    int.TryParse(resp.GetNextParam(), out int _provisionId);
                    decimal.TryParse(resp.GetNextParam(), out decimal _lineAmount);
                    int.TryParse(resp.GetNextParam(), out int _installment);
                    int.TryParse(resp.GetNextParam(), out int _bankId);
                    resp.GetNextParam();
                    int.TryParse(resp.GetNextParam(), out int _issuerId);
                    int.TryParse(resp.GetNextParam(), out int _skipped);
                    int.TryParse(resp.GetNextParam(), out int _batch);
                    int.TryParse(resp.GetNextParam(), out int _stan);
                    decimal.TryParse(resp.GetNextParam(), out decimal _paidAmount);
                    // PaidTotal comes from the printer's last field, not from the requested
                    // amount. BankId, Batch and Stan are what VoidPayments later needs to reverse
                    // this card payment.
                    result.PaidTotal = _paidAmount;
                    result.ProvisionId = _provisionId;
                    result.Installment = _installment;
                    result.BankId = _bankId;
                    result.IssuerId = _issuerId;
                    result.Batch = _batch;
                    result.Stan = _stan;
                    result.Success = true;
                    _logger.LogInfo("Kart ödeme başarılı " + result.ToJson());
                }
                else
                {
                    result.Success = false;
                    _logger.LogError(null, "Kart ödeme hatası: " + resp.ErrorCode + " " + resp.ErrorMessage);
                }
            }
            catch (Exception ex)
            {
                result.Success = false;
                _logger.LogError(ex, "Kart ödeme sırasında hata oluştu.");
            }
            return result;
        }

        /// <summary>
        /// Reads the current receipt's number, Z number, document type, date and time, in that
        /// reply order. The date and time are joined with a space and parsed exactly as "yyyy-MM-dd
        /// HH:mm" with the invariant culture. Any other shape throws FormatException, which the
        /// catch turns into Success false.
        /// </summary>
        private DocumentResponse GetSaleInfo()
        {
            var result = new DocumentResponse();
            CPResponse resp = null;
            try
            {
                resp = new CPResponse(Printer.GetSalesInfo());
                if (resp.ErrorCode == 0)
                {
                    string fisNo = resp.GetNextParam(), zNo = resp.GetNextParam(), docType = resp.GetNextParam(), fisDate = resp.GetNextParam(), fisTime = resp.GetNextParam();
                    var dt = DateTime.ParseExact(fisDate + " " + fisTime, "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
                    result.Success = true;
                    result.FisNo = fisNo;
                    result.DocType = docType;
                    result.Zno = zNo;
                    result.Time = dt;
                }
                else
                {
                    result.Success = false;
                    result.ErrorMsg = $"Satış durum hatası: {resp.ErrorCode} {resp.ErrorMessage}";
                    _logger.LogError(null, result.ErrorMsg);
                }
            }
            catch (Exception ex)
            {
                result.Success = false;
                // resp is still null when GetSalesInfo itself threw, hence the null-conditional
                // access.
                result.ErrorMsg = $"Satış durum alma sırasında hata oluştu: {resp?.ErrorCode} {resp?.ErrorMessage}";
                _logger.LogError(ex, result.ErrorMsg);
            }
            return result;
        }

        /// <summary>
        /// Recognises lost-connection exceptions by their message text, including the localised
        /// Turkish text, and closes and clears Connection and Printer as a side effect so the next
        /// pairing starts fresh.
        /// </summary>
        private bool IsAnyConnectionEx(string error)
        {
            if (error.Contains("An established connection was aborted by the software in your host machine")
                || error.Contains("An existing connection was forcibly closed by the remote host")
                || error.Contains("Varolan bir bağlantı uzaktaki bir ana bilgisayar tarafından zorla kapatıldı"))
            {
                Connection?.Close();
                Connection = null;
                Printer = null;
                return true;
            }
            return false;
        }

        /// <summary>
        /// TEXT is printed as a single remark line, BARCODE with barcode type 1 and QRCODE with
        /// type 2. CreateDocument rejects BITMAP, LINE and SPACE messages before calling here and
        /// ignores the return value.
        /// </summary>
        public bool PrintMessage(MessageItem msg)
        {
            CPResponse resp = null;
            if (msg.MsgType == MessageTypes.TEXT)
            {
                resp = new CPResponse(Printer.PrintRemarkLine(new string[] { msg.Text }));
            }
            else if (msg.MsgType == MessageTypes.BARCODE)
            {
                resp = new CPResponse(Printer.PrintReceiptBarcode(1, msg.Text));
            }
            else if (msg.MsgType == MessageTypes.QRCODE)
            {
                resp = new CPResponse(Printer.PrintReceiptBarcode(2, msg.Text));
            }

            if (resp.ErrorCode == 0)
            {
                return true;
            }
            _logger.LogError(null, "Mesaj hatası: " + resp.ErrorCode + " " + resp.ErrorMessage);
            return false;
        }

        /// <summary>
        /// Works in three stages. First, checks that send nothing to the printer return Success
        /// false with ErrorMsg. Second, the document is started only if the printer is idle. Third
        /// come items, payments, footer and close. A failed item or payment voids the receipt, and
        /// payments already taken are reversed.
        /// </summary>
        public DocumentResponse CreateDocument(DocumentRequest model)
        {
            var result = new DocumentResponse { DocumentId = model.DocumentId, OkcSerialNo = _serial };

            try
            {
                // These three document types are refused before the printer is touched.
                if (model.DocType == OkcDocumentTypes.YEMEKCEKI)
                    throw new Exception("Yemek çeki işlemi desteklenmiyor.");

                if (model.DocType == OkcDocumentTypes.GIDERPUSULASI)
                    throw new Exception("Gider pusulası işlemi desteklenmiyor.");

                if (model.DocType == OkcDocumentTypes.IADE_FISI)
                    throw new Exception("İade fişi işlemi desteklenmiyor.");

                if (model.Items != null)
                {
                    // A discount description is refused on every item; items without a discount
                    // are ignored by this check.
                    if (model.Items.Where(d => d.Discount != null && !d.Discount.Description.IsEmpty()).Count() > 0)
                    {
                        throw new Exception("İndirim açıklaması desteklenmiyor.");
                    }
                }

                if (model.Items != null)
                {
                    // A discount of the chosen kind has to carry a non-zero value. For example, a
                    // PERCENT discount with Percentage 0 is refused even when Amount is set.
                    if (model.Items.Where(d => d.Discount != null && d.Discount.Type == OkcDiscountTypes.PERCENT && d.Discount.Percentage == 0).Count() > 0)
                    {
                        throw new Exception("Yüzdesel satır indirimi varken indirim değeri 0 olamaz.");
                    }
                }

                if (model.Items != null)
                {
                    if (model.Items.Where(d => d.Discount != null && d.Discount.Type == OkcDiscountTypes.VALUE && d.Discount.Amount == 0).Count() > 0)
                    {
                        throw new Exception("Tutarsal satır indirimi varken indirim değeri 0 olamaz.");
                    }
                }

                if (model.Discount != null && !model.Discount.Description.IsEmpty())
                {
                    throw new Exception("İndirim açıklaması desteklenmiyor.");
                }

                if (model.Discount != null && model.Discount.Type == OkcDiscountTypes.PERCENT && model.Discount.Percentage == 0)
                {
                    throw new Exception("Yüzdesel dip indirimi varken indirim değeri 0 olamaz.");
                }

                if (model.Discount != null && model.Discount.Type == OkcDiscountTypes.VALUE && model.Discount.Amount == 0)
                {
                    throw new Exception("Tutarsal dip indirimi varken indirim değeri 0 olamaz.");
                }

                // Payments is read here without a null check, so the request must carry a payment
                // list. At most one CREDIT payment is allowed.
                if (model.Payments.Where(d => d.Type == PaymentTypes.CREDIT).Count() > 1)
                {
                    throw new Exception("Birden fazla kredi kartı ile ödeme desteklenmiyor.");
                }

                if (model.HeaderMessages != null)
                {
                    // Only TEXT, BARCODE and QRCODE can reach PrintMessage; the other message
                    // types are refused for header and footer alike.
                    if (model.HeaderMessages.Any(d => d.MsgType == MessageTypes.BITMAP || d.MsgType == MessageTypes.LINE || d.MsgType == MessageTypes.SPACE))
                    {
                        throw new Exception("Kullanıcı mesajlarında bitmap, boşluk, çizgi seçenekleri kullanılamaz.");
                    }
                }

                if (model.FooterMessages != null)
                {
                    if (model.FooterMessages.Any(d => d.MsgType == MessageTypes.BITMAP || d.MsgType == MessageTypes.LINE || d.MsgType == MessageTypes.SPACE))
                    {
                        throw new Exception("Kullanıcı mesajlarında bitmap, boşluk, çizgi seçenekleri kullanılamaz.");
                    }
                }

                // Footer barcode rules: at most one BARCODE or QRCODE, and it has to be the first
                // footer message. [QR, TEXT] passes, [TEXT, QR] fails the first-message rule and
                // [QR, BARCODE] fails the count rule.
                if (model.FooterMessages != null && model.FooterMessages.Count > 0)
                {
                    var barkodCount = model.FooterMessages.Where(d => d.MsgType == MessageTypes.BARCODE || d.MsgType == MessageTypes.QRCODE).Count();
                    if (barkodCount > 0)
                    {
                        var firstBarkod = model.FooterMessages.First();
                        if (firstBarkod.MsgType != MessageTypes.QRCODE && firstBarkod.MsgType != MessageTypes.BARCODE)
                        {
                            throw new Exception("Barkod ilk kullanıcı mesajı olmalıdır.");
                        }
                    }
                    if (barkodCount > 1)
                    {
                        throw new Exception("Fişte sadece 1 barkod mesajı olmalıdır.");
                    }
                }

                if (model.HeaderMessages != null && model.HeaderMessages.Count > 0)
                {
                    // Any barcode or QR code in the header messages is refused.
                    if (model.HeaderMessages.Where(d => d.MsgType == MessageTypes.BARCODE || d.MsgType == MessageTypes.QRCODE).Count() > 0)
                    {
                        throw new Exception("Üst bölümde barkod mesajı olmalıdır.");
                    }
                }
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.ErrorMsg = ex.Message;
                _logger.LogError(ex.Message);
                return result;
            }

            bool saleStarted = false;
            bool saleDocComplete = false;
            // Passing false lets CheckStatus reconnect once on a dropped connection. Any status
            // other than idle ends the call before a document is opened.
            if (CheckStatus(false) == StatusCode.ST_IDLE)
            {
                // EFATURA opens header type 2 and EARSIV type 3, both with the invoice's tax
                // number, number and date. FIS opens a plain receipt. A collection document uses
                // Tc when it is non-empty and Vkn otherwise, and passes the sum of all payment
                // amounts as the collected total.
                CPResponse startResp = null;
                if (model.DocType == OkcDocumentTypes.EFATURA)
                {
                    startResp = new CPResponse(Printer.PrintDocumentHeader(2, model.OkcFatura.Vkn, model.OkcFatura.DocNo, model.OkcFatura.DocDate));
                }
                else if (model.DocType == OkcDocumentTypes.EARSIV)
                {
                    startResp = new CPResponse(Printer.PrintDocumentHeader(3, model.OkcFatura.Vkn, model.OkcFatura.DocNo, model.OkcFatura.DocDate));
                }
                else if (model.DocType == OkcDocumentTypes.FIS)
                {
                    startResp = new CPResponse(Printer.PrintDocumentHeader());
                }
                else if (model.DocType == OkcDocumentTypes.CARIHESAP_TAHSILAT)
                {
                    startResp = new CPResponse(Printer.PrintCurrentAccountCollectionDocumentHeader(!model.OkcCariTahsilat.Tc.IsEmpty() ? model.OkcCariTahsilat.Tc : model.OkcCariTahsilat.Vkn, model.OkcCariTahsilat.AdSoyad, model.OkcCariTahsilat.FaturaDocNo, model.OkcCariTahsilat.FaturaTarihi, model.Payments.Sum(d => d.Amount)));
                }
                if (startResp.ErrorCode == 0)
                {
                    _logger.LogInfo("İşlem başlatıldı.");
                    saleStarted = true;
                }
                else
                {
                    result.Success = false;
                    _logger.LogError(null, "İşlem başlatılamadı: " + startResp.ErrorCode + " " + startResp.ErrorMessage);
                    return result;
                }
            }
            else
            {
                result.Success = false;
                _logger.LogError(null, "İşlem başlatılamadı (Idle)");
                return result;
            }

            // Header messages are printed after the document is opened; their results are not
            // checked.
            if (model.HeaderMessages != null && model.HeaderMessages.Count > 0)
            {
                foreach (var msg in model.HeaderMessages)
                {
                    PrintMessage(msg);
                }
            }

            if (saleStarted)
            {
                // A collection document has no sale lines, because its amount was already given in
                // the header, so it counts as complete.
                if (model.DocType == OkcDocumentTypes.CARIHESAP_TAHSILAT)
                {
                    saleDocComplete = true;
                }
                else
                {
                    // Items are sent in order and the loop stops at the first item the printer
                    // rejects, which then voids the whole receipt below; with no items nothing is
                    // sent and the receipt is voided too.
                    foreach (var item in model.Items ?? new List<DocumentItem>())
                    {
                        // SendProduct prints the item together with its own discount.
                        saleDocComplete = SendProduct(item);
                        if (!saleDocComplete)
                            break;
                    }
                    // The document discount is printed as a subtotal followed by an adjustment,
                    // with the same 3/2 type mapping as line discounts. Errors here are only
                    // logged and do not change saleDocComplete. The block also runs when the item
                    // loop stopped early.
                    if (model.Discount != null)
                    {
                        var resp3 = new CPResponse(Printer.PrintSubtotal(false));
                        if (resp3.ErrorCode == 0)
                        {
                            _logger.LogInfo("Ara toplam yazdırıldı.");
                        }
                        else
                        {
                            _logger.LogError(null, "Ara toplam hatası: " + resp3.ErrorCode + " " + resp3.ErrorMessage);
                        }
                        var adjustmentType = model.Discount.Type == OkcDiscountTypes.PERCENT ? 3 : 2;
                        var resp2 = new CPResponse(Printer.PrintAdjustment(adjustmentType, model.Discount.Amount, model.Discount.Percentage));
                        if (resp2.ErrorCode == 0)
                        {
                            _logger.LogInfo("Dip indirim yazdırıldı.");
                        }
                        else
                        {
                            _logger.LogError(null, "Dip indirim hatası: " + resp2.ErrorCode + " " + resp2.ErrorMessage);
                        }
                    }
                }
            }

            // saleDocComplete covers the sale lines, and docAccepted covers the payment stage that
            // follows.
            bool docAccepted = true;
            if (!saleDocComplete)
            {
                docAccepted = false;
                VoidDocument();
            }
            else
            {
                result.Payments = new List<OkcPaymentResponse>();
                int jn = 0;
                // Payments are handled in request order. The first one that fails reverses those
                // already recorded in result.Payments and stops the rest through the check at the
                // top of the loop.
                foreach (var payment in model.Payments)
                {
                    if (!docAccepted)
                        break;
                    if (payment.Type == PaymentTypes.CASH)
                    {
                        // A cash payment is recorded with the requested amount as PaidTotal only
                        // after the printer accepted it.
                        if (PrintPayment(payment.Type, jn, payment.Amount))
                        {
                            result.Payments.Add(new OkcPaymentResponse { DocumentPaymentId = payment.DocumentPaymentId, Type = payment.Type, PaidTotal = payment.Amount });
                        }
                        else
                        {
                            VoidPayments(result.Payments);
                            docAccepted = false;
                        }
                    }
                    else
                    {
                        // A card payment is tried up to PaymentRetryCounter times. Because of the
                        // do-while, a counter of 0 or less still gives one attempt. With 3, a card
                        // declined twice and approved on the third try is recorded; declined three
                        // times, the document fails.
                        int retryC = 0;
                        bool paid = false;
                        do
                        {
                            OkcPaymentResponse resp2 = GetPayment(payment.Amount, payment.Installment);
                            if (resp2.Success)
                            {
                                // The authorisation response itself becomes the recorded payment,
                                // tagged with the request's payment id.
                                resp2.DocumentPaymentId = payment.DocumentPaymentId;
                                result.Payments.Add(resp2);
                                paid = true;
                                break;
                            }
                            retryC++;
                        } while (retryC < model.PaymentRetryCounter);
                        // Reversal covers only the payments recorded before this card; the
                        // declined card has nothing to undo.
                        if (!paid)
                        {
                            docAccepted = false;
                            VoidPayments(result.Payments);
                        }
                    }
                }
            }

            if (docAccepted)
            {
                result.Success = true;
                // Footer messages go out after all payments and before the receipt is closed;
                // their results are not checked.
                if (model.FooterMessages != null && model.FooterMessages.Count > 0)
                {
                    foreach (var msg in model.FooterMessages)
                    {
                        PrintMessage(msg);
                    }
                }
                // Sale info is read while the receipt is still open. If it cannot be read, those
                // fields stay unset but the document does not fail.
                var info = GetSaleInfo();
                if (info.Success)
                {
                    result.FisNo = info.FisNo;
                    result.DocType = info.DocType;
                    result.Zno = info.Zno;
                    result.Time = info.Time;
                }

                // The receipt is closed before the drawer is opened, so the drawer only opens for
                // an accepted and closed document; a receipt the printer won't close fails it.
                result.Success = Close();

                if (result.Success && model.OkcOpenDrawer)
                {
                    OpenDrawer();
                }
            }
            else
            {
                // Reached when a payment failed or the sale lines were incomplete; the open
                // receipt is cancelled.
                VoidDocument();
            }

            // The full result, including payments and receipt numbers, is logged for every call
            // that got past validation.
            _logger.LogInfo(result.ToJson());

            return result;
        }

        /// <summary>
        /// Reads department slots 1 to 8. The printer reports each slot's tax as a 1-based number,
        /// which is stored as 0-based to match GetTaxes' indices; a reply of "2" becomes TaxIndex
        /// 1. Slots that fail are logged and left out, so the list can have fewer than eight items.
        /// </summary>
        public OkcDepartmantList GetDepartments()
        {
            var result = new OkcDepartmantList { Items = new List<OkcDepartmantItem>() };
            for (int i = 1; i < 9; i++)
            {
                try
                {
                    var resp = new CPResponse(Printer.GetDepartment(i));
                    if (resp.ErrorCode == 0)
                    {
                        string _name = resp.GetNextParam(), taxIndex = resp.GetNextParam();
                        // A tax field that is not an integer throws here and is handled by the
                        // catch, dropping only this slot.
                        result.Items.Add(new OkcDepartmantItem { Index = i, Name = _name, TaxIndex = int.Parse(taxIndex) - 1 });
                    }
                    else
                    {
                        _logger.LogError(null, "Departman okuma hatası: " + resp.ErrorCode + " " + resp.ErrorMessage);
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Departman okuma sırasında hata oluştu.");
                }
            }

            _logger.LogInfo("DEP: " + result.ToJson());

            return result;
        }

        /// <summary>
        /// Reads VAT slots 0 to 7 and parses each rate as an integer. Replies with error code 112
        /// or 5 skip the slot without logging, while other errors and exceptions are logged; either
        /// way the slot is left out.
        /// </summary>
        public OkcTaxList GetTaxes()
        {
            var result = new OkcTaxList { Items = new List<OkcTaxItem>() };
            for (int i = 0; i < 8; i++)
            {
                try
                {
                    var resp = new CPResponse(Printer.GetVATRate(i));
                    if (resp.ErrorCode == 0)
                    {
                        string _rate = resp.GetNextParam();
                        result.Items.Add(new OkcTaxItem { Index = i, Rate = int.Parse(_rate) });
                    }
                    else
                    {
                        if (resp.ErrorCode == 112 || resp.ErrorCode == 5)
                            continue;

                        _logger.LogError(null, "KDV okuma hatası: " + resp.ErrorCode + " " + resp.ErrorMessage);
                    }
                }
                catch (Exception ex)
                {

                    _logger.LogError(ex, "KDV okuma sırasında hata oluştu.");
                }
            }

            _logger.LogInfo("KDV: " + result.ToJson());

            return result;
        }

        /// <summary>
        /// Healthy means idle: any other status, an error reply or a failed reconnect gives false.
        /// The call may pair again through CheckStatus.
        /// </summary>
        public bool Ping()
        {
            return CheckStatus() == StatusCode.ST_IDLE;
        }

        /// <summary>
        /// Prints an X report with argument 3 only when the printer is idle. Error code 42 is
        /// treated as success, just like 0. The model argument is not used.
        /// </summary>
        public bool SendXReport(OkcZFisBilgi model)
        {
            try
            {
                if (CheckStatus() == StatusCode.ST_IDLE)
                {
                    var resp = new CPResponse(Printer.PrintXReport(3));
                    if (resp.ErrorCode == 0 || resp.ErrorCode == 42)
                    {
                        _logger.LogInfo("X Raporu başarılı. " + resp.GetNextParam());
                        return true;
                    }
                    else
                    {
                        _logger.LogError(null, "X Raporu hatası: " + resp.ErrorCode + " " + resp.ErrorMessage);
                        return false;
                    }
                }
                else
                {
                    _logger.LogError(null, "İşlem başlatılamadı (Idle)");
                    return false;
                }
            }
            catch (Exception ex)
            {

                _logger.LogError(ex, "X Raporu sırasında hata oluştu.");
                return false;
            }
        }

        /// <summary>
        /// Same flow as SendXReport but for the Z report, again accepting error code 42 as success
        /// and ignoring the model.
        /// </summary>
        public bool SendZReport(OkcZFisBilgi model)
        {
            try
            {
                if (CheckStatus() == StatusCode.ST_IDLE)
                {
                    var resp = new CPResponse(Printer.PrintZReport());
                    if (resp.ErrorCode == 0 || resp.ErrorCode == 42)
                    {
                        _logger.LogInfo("Z Raporu başarılı. " + resp.GetNextParam());
                        return true;
                    }
                    else
                    {
                        _logger.LogError(null, "Z Raporu hatası: " + resp.ErrorCode + " " + resp.ErrorMessage);
                        return false;
                    }
                }
                else
                {
                    _logger.LogError(null, "İşlem başlatılamadı (Idle)");
                    return false;
                }
            }
            catch (Exception ex)
            {

                _logger.LogError(ex, "Z Raporu sırasında hata oluştu.");
                return false;
            }
        }

        /// <summary>
        /// Checks every requested rate against the printer's current VAT list before writing
        /// anything. Departments are then written in list order, and a failing slot is logged
        /// without stopping the others. Returns false if any slot failed.
        /// </summary>
        public bool SetDepartments(OkcDepartmantList model)
        {
            bool error = false;
            var i = 1;

            var taxes = GetTaxes();
            // A rate that is not among the printer's VAT rates fails the list before any slot is
            // written.
            if (model.Items.Any(d => !taxes.Items.Any(x => x.Rate == d.TaxRate)))
            {
                _logger.LogError(null, "Dep hatası: yazıcıda olmayan KDV oranı");
                return false;
            }

            foreach (var department in model.Items)
            {
                // Found by the check above. When two VAT slots share a rate, the first one wins.
                // The 0-based index is turned back into the printer's 1-based number, so a rate
                // held at index 2 is sent as 3.
                var tax = taxes.Items.FirstOrDefault(x => x.Rate == department.TaxRate);
                // Departments are written to slots 1, 2, 3… in list order. The tax is found by
                // matching rate against the printer's current VAT list.
                var resp = new CPResponse(Printer.SetDepartment(i, department.Name, tax.Index + 1, new decimal(999999), 0));
                if (resp.ErrorCode == 0)
                {
                    resp.GetNextParam();
                }
                else
                {
                    error = true;
                    _logger.LogError(null, "Dep hatası: " + resp.ErrorCode + " " + resp.ErrorMessage);
                }
                i++;
            }

            _logger.LogInfo("DEP SET: " + (!error).ToString());

            return !error;
        }

        /// <summary>
        /// Writes each rate to the slot given by its own 0-based Index, the same numbering GetTaxes
        /// returns. Errors are logged and the loop goes on, returning false if any failed.
        /// Exceptions from the printer call are not caught here and reach the caller.
        /// </summary>
        public bool SetTaxes(OkcTaxList model)
        {
            bool error = false;
            foreach (var tax in model.Items)
            {
                var resp = new CPResponse(Printer.SetVATRate(tax.Index, tax.Rate));
                if (resp.ErrorCode == 0)
                {
                    resp.GetNextParam();
                }
                else
                {
                    error = true;
                    _logger.LogError(null, "KDV hatası: " + resp.ErrorCode + " " + resp.ErrorMessage);
                }
            }

            _logger.LogInfo("KDV SET: " + (!error).ToString());

            return !error;
        }

        /// <summary>
        /// Reverses recorded payments in list order. Cash is voided by its position in the whole
        /// list, counting card payments too. Cards are reversed with the bank id, batch and stan
        /// taken from GetPayment. For [card, cash], the card is reversed by its ids and the cash is
        /// voided at index 1. Failures are only logged, and the result is always true.
        /// </summary>
        private bool VoidPayments(List<OkcPaymentResponse> paymentList)
        {
            if (paymentList != null)
            {
                int pIndex = 0;
                foreach (var payment in paymentList)
                {
                    try
                    {
                        CPResponse resp = null;
                        if (payment.Type == PaymentTypes.CASH)
                        {
                            resp = new CPResponse(Printer.VoidPayment(pIndex));
                        }
                        else
                        {
                            resp = new CPResponse(Printer.VoidEFTPayment(payment.BankId, payment.Batch, payment.Stan));
                        }
                        if (resp.ErrorCode == 0)
                        {
                            _logger.LogInfo("Kart iptal işlemi başarılı. " + resp.GetNextParam());
                        }
                        else
                        {
                            _logger.LogError(null, "Kart iptal hatası: " + resp.ErrorCode + " " + resp.ErrorMessage);
                        }
                    }
                    catch (Exception ex)
                    {
                        _logger.LogError(ex, "Kart iptal sırasında hata oluştu.");
                    }
                    pIndex++;
                }
            }

            return true;
        }

        /// <summary>
        /// Cancels the open receipt. An error code 3 reply is answered by closing the receipt
        /// instead, and Close's result is returned; other errors and exceptions give false.
        /// </summary>
        public bool VoidDocument()
        {
            try
            {
                var resp = new CPResponse(Printer.VoidReceipt());
                if (resp.ErrorCode == 0)
                {
                    _logger.LogInfo("Fiş iptal işlemi başarılı. " + resp.GetNextParam());
                    return true;
                }
                else
                {
                    if (resp.ErrorCode == 3)
                        return Close();

                    _logger.LogError(null, "Fiş iptal hatası: " + resp.ErrorCode + " " + resp.ErrorMessage);
                    return false;
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Fiş iptal sırasında hata oluştu.");
                return false;
            }
        }

        /// <summary>
        /// Closes the current receipt with argument true and returns true only on ErrorCode 0.
        /// CreateDocument uses this result as the document's final success.
        /// </summary>
        public bool Close()
        {
            try
            {
                var resp = new CPResponse(Printer.CloseReceipt(true));
                if (resp.ErrorCode == 0)
                {
                    _logger.LogInfo("Fiş kapatma işlemi başarılı. " + resp.GetNextParam());
                    return true;
                }
                else
                {
                    _logger.LogError(null, "Fiş kapatma hatası: " + resp.ErrorCode + " " + resp.ErrorMessage);
                    return false;
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Fiş kapatma sırasında hata oluştu.");
                return false;
            }
        }

        /// <summary>
        /// Opens the cash drawer. CreateDocument calls this only after a successful Close when the
        /// request asks for it.
        /// </summary>
        public bool OpenDrawer()
        {
            try
            {
                var resp = new CPResponse(Printer.OpenDrawer());
                if (resp.ErrorCode == 0)
                {
                    _logger.LogInfo("Çekmece açma başarılı.");
                    return true;
                }
                else
                {
                    _logger.LogError(null, "Çekmece açma hatası: " + resp.ErrorCode + " " + resp.ErrorMessage);
                    return false;
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Çekmece açma sırasında hata oluştu.");
                return false;
            }
        }

        /// <summary>
        /// From here to the end of the class, every interface member throws NotSupportedException,
        /// so callers must not use them with this connector.
        /// </summary>
        public BankList GetBankList()
        {
            throw new NotSupportedException();
        }

        public BankList GetYemekList()
        {
            throw new NotSupportedException();
        }

        public bool LastCopy()
        {
            throw new NotSupportedException();
        }

        public bool LastFisCopy(OkcZFisBilgi model)
        {
            throw new NotSupportedException();
        }

        public bool LoadParams()
        {
            throw new NotSupportedException();
        }

        public bool SendEkuReport(OkcZFisBilgi model)
        {
            throw new NotSupportedException();
        }

        public bool SendEkuOzetReport(OkcZFisBilgi model)
        {
            throw new NotSupportedException();
        }

        public bool StartPair_Ingenico()
        {
            throw new NotSupportedException();
        }

        public void StartIngenicoServer(string ip = null, string port = null)
        {
            throw new NotSupportedException();
        }

        public bool UploadLogo()
        {
            throw new NotSupportedException();
        }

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
