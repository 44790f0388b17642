/*
 * Drives a payment and receipt device over HTTPS by posting JSON requests to endpoints under a
 * base URL built from an IP and port. Init must run first because every operation logs through the
 * stored logger. StartPair must run next: it sets the URL and serial number used by every later
 * request, then loads the payment mediator list and the bank terminal list. CreateDocument and the
 * bank and food lists read those two lists. CreateDocument validates a DocumentRequest, converts
 * it into a sale, cancel or current-account collection request, posts it and maps the reply into a
 * DocumentResponse. Reports, end of day and reboot each post a request and return only a pass or
 * fail flag.
 */
using Hugin.Common;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using Telbetra.Pos.BaseLibrary;
using Telbetra.Pos.BaseLibrary.Models;
using Telbetra.Pos.BaseLibrary.Utils;
using Telbetra.PosLibrary.Hugin;
using Telbetra.PosLibrary.Pavo.Models;

namespace Telbetra.PosLibrary.Pavo
{
    /// <summary>
    /// Holds per-device state after pairing: the base URL, the serial number and the two lists
    /// fetched during StartPair. Every public operation other than Init and StartPair depends on
    /// that state. Interface members this device does not offer throw NotSupportedException.
    /// </summary>
    public class PavoConnector : IPosConnector
    {
        /// <summary>
        /// Print kartı banka listesi
        /// </summary>
        private List<PavoListTerminal> _terminalList;
        /// <summary>
        /// Food card mediatorlar
        /// </summary>
        private List<PavoPaymentMediatorItem> _mediatorsList;

        /// <summary>
        /// Set by Init and sent unchanged as the referring app name and version in sale and
        /// collection requests; null when Init is called without them.
        /// </summary>
        private string _appName;
        private string _appVersion;
        /// <summary>
        /// Set by StartPair and copied into every transaction handle, so requests made before
        /// pairing carry a null serial number.
        /// </summary>
        private string _serial;
        private string _url;
        /// <summary>
        /// Http client instance
        /// </summary>
        private HttpClient httpClient
        {
            // Creates the client lazily on first access and returns the same instance afterwards.
            // All requests from this connector therefore share one handler and its connection
            // pool.
            get
            {
                // A null check with no locking, so two threads making the first call at the same
                // moment could each build a client.
                if (_client == null)
                {
                    var handler = new HttpClientHandler
                    {
                        // Set the custom validation handler
                        ServerCertificateCustomValidationCallback = (sender, cert, chain, sslPolicyErrors) =>
                        {
                            return true;
                        }
                    };
                    _client = new HttpClient(handler);
                }
                return _client;
            }
        }
        private HttpClient _client;
        /// <summary>
        /// Assigned only in Init. Every request method logs before it enters its try block, so
        /// calling any of them before Init throws a NullReferenceException out of the method.
        /// </summary>
        private HspLogger _logger;
        public IConnection Connection;
        public global::Hugin.POS.CompactPrinter.FP300.ICompactPrinter Printer;
        public bool isMatchedBefore;
        /// <summary>
        /// Only stores the values and makes no network call. Pairing and all later requests still
        /// need StartPair.
        /// </summary>
        public void Init(HspLogger logger, string appName = null, string appVersiyon = null)
        {
            _logger = logger;
            _appName = appName;
            _appVersion = appVersiyon;
        }

        #region UTILITY
        /// <summary>
        /// KDV kodu döner
        /// </summary>
        /// <param name="rate"></param>
        /// <returns></returns>
        private string GetTaxCode(int rate, bool konaklama)
        {
            // The konaklama flag overrides the rate entirely, so such an item gets the same code
            // whatever its TaxRate is.
            if (konaklama)
                return "0059";

            // Only rates 0, 1, 10 and 20 are mapped. Any other rate, for example 8, returns an
            // empty string, which is then sent as the item's TaxGroupCode without any check.
            switch (rate)
            {
                case 0:
                    return "KDV0-351";
                case 1:
                    return "KDV1";
                case 10:
                    return "KDV10";
                case 20:
                    return "KDV20";
                default:
                    return "";
            }
        }
        /// <summary>
        /// Request Id üretir
        /// </summary>
        /// <returns></returns>
        private long GenerateUniqueId()
        {
            // Formats the current local time as 14 digits: two each for year, month, day, hour,
            // minute, second and hundredths of a second. It then parses them as a long, which the
            // largest possible value fits easily. Two calls within the same hundredth of a second
            // return the same id.
            return Int64.Parse(DateTime.Now.ToString("yyMMddHHmmssff"));
        }
        /// <summary>
        /// Http servera data gönderir
        /// </summary>
        /// <param name="path"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        private PavoHttpResponse PostData(string path, string data)
        {
            // Sends the body as UTF-8 JSON to the base URL plus the path, for example "/Pairing".
            var content = new StringContent(data, Encoding.UTF8, "application/json");
            // Blocks the calling thread on the async call through .Result. Connection or TLS
            // failures surface here as exceptions that each caller catches in its own try block.
            var response = httpClient.PostAsync(_url + path, content).Result;
            // The body is read for both success and error statuses, so the device's error text is
            // not lost.
            var responseString = response.Content.ReadAsStringAsync().Result;
            // Only a 2xx status counts as success. Success here means only that the HTTP exchange
            // worked, and each caller still checks HasError in the parsed JSON.
            if (response.IsSuccessStatusCode)
            {
                return new PavoHttpResponse
                {
                    Success = true,
                    Result = responseString
                };
            }
            else
            {
                // Result stays null on failure, so a caller that logs "Res: " + resp.Result logs
                // an empty string. The detail is in ErrorMsg, for example "BadRequest: Bad Request
                // - <body>".
                return new PavoHttpResponse
                {
                    Success = false,
                    ErrorMsg = string.Format("{0}: {1} - {2}", response.StatusCode, response.ReasonPhrase, responseString)
                };
            }
        }
        /// <summary>
        /// transaction handle üretir
        /// </summary>
        /// <returns></returns>
        private PavoTransactionHandle GetTransactionHandle()
        {
            // A new handle is built for every request, so each call gets its own timestamp-based
            // sequence number and the current time.
            var requestId = GenerateUniqueId();
            // The serial number comes from StartPair. The Fingerprint value is a constant.
            var model = new PavoTransactionHandle
            {
                TransactionDate = DateTime.Now,
                TransactionSequence = requestId,
                SerialNumber = _serial,
                Fingerprint = "ZENSARO"
            };
            return model;
        }
        /// <summary>
        /// Asks the device for its terminal list, terminal settings, fingerprint and serial number.
        /// StartPair uses only the terminal list from the reply.
        /// </summary>
        private PavoDeviceInfoResponse GetDeviceInfo()
        {
            var deviceInfoRequest = new PavoDeviceInfoRequest
            {
                TransactionHandle = GetTransactionHandle(),
                DeviceInfo = new PavoDeviceInfo
                {
                    AdditionalInfo = new PavoDeviceAdditionalInfo
                    {
                        listTerminals = true,
                        terminalSettings = true,
                        fingerPrint = true,
                        serialNumber = true
                    }
                }
            };
            // The request is serialised once for the log and again inside the try block. A
            // serialisation failure on this first call is not caught here.
            this._logger.LogInfo("DeviceInfo Req: " + deviceInfoRequest.ToJson());
            try
            {
                var jsonData = deviceInfoRequest.ToJson();
                var resp = PostData("/GetDeviceInfo", jsonData);
                this._logger.LogInfo("DeviceInfo Res: " + resp.Result);
                // Returns null for both a non-2xx HTTP status and an exception, so the caller
                // cannot tell the two apart. A parsed reply may still carry HasError.
                if (resp.Success)
                {
                    return resp.Result.ParseJson<PavoDeviceInfoResponse>(); ;
                }
                return null;
            }
            catch (Exception ex)
            {
                this._logger.LogError("DeviceInfo Error: " + ex.GetErrorMessage());
                return null;
            }
        }
        /// <summary>
        /// Ödeme araçları listesi döner
        /// </summary>
        /// <returns></returns>
        private PavoPaymentMediatorsResponse GetPaymentMediators()
        {
            // This request carries only a transaction handle. The reply lists the device's payment
            // mediators, such as cash, credit card, open account and food cards, each with the Id
            // that payments must reference.
            PavoRequestBase request = new PavoRequestBase
            {
                TransactionHandle = GetTransactionHandle()
            };
            this._logger.LogInfo("PaymentMediators Req: " + request.ToJson());
            try
            {
                var jsonData = request.ToJson();
                var resp = PostData("/PaymentMediators", jsonData);
                this._logger.LogInfo("PaymentMediators Res: " + resp.Result);
                if (resp.Success)
                {
                    return resp.Result.ParseJson<PavoPaymentMediatorsResponse>(); ;
                }
                // Null here leaves _mediatorsList unchanged in StartPair, because that method only
                // assigns the list on a good reply.
                return null;
            }
            catch (Exception ex)
            {
                this._logger.LogError("PaymentMediators Error: " + ex.GetErrorMessage());
                return null;
            }
        }
        #endregion

        /// <summary>
        /// Eşleme başlatır ve yapar
        /// </summary>
        /// <returns></returns>
        public bool StartPair(string ip, int port, string serial)
        {
            // The URL and serial number are stored before the request is sent. They therefore stay
            // set even when pairing fails, and a retry with new values overwrites them.
            _url = $"https://{ip}:{port}";
            _serial = serial;
            PavoRequestBase request = new PavoRequestBase
            {
                TransactionHandle = GetTransactionHandle()
            };
            this._logger.LogInfo("Pairing: " + request.ToJson());
            try
            {
                var jsonData = request.ToJson();
                // Pairing is the first request made against the new URL and so also creates the
                // shared HttpClient.
                var resp = PostData("/Pairing", jsonData);
                this._logger.LogInfo("Paired: " + resp.Result);
                if (resp.Success)
                {
                    // A 2xx reply whose JSON reports an error, or that lacks a transaction handle,
                    // falls through and returns false.
                    PavoResponseBase result = resp.Result.ParseJson<PavoResponseBase>(); ;
                    // The two follow-up calls run only after pairing succeeds. Their failure does
                    // not fail pairing, and the method still returns true with the old or null
                    // lists.
                    if (!result.HasError && result.TransactionHandle != null)
                    {
                        //OK
                        var paymentMeds = GetPaymentMediators();
                        if (paymentMeds != null && !paymentMeds.HasError && paymentMeds.Data != null)
                        {
                            // The list is replaced only when the reply is usable. After a failed
                            // fetch a second pairing keeps the list from the earlier one.
                            _mediatorsList = paymentMeds.Data.PaymentMediators;
                        }
                        // The terminal list maps each acquirer (bank) id to a device terminal id.
                        // GetPavoTerminalId and GetBankList depend on it.
                        var devinfo = GetDeviceInfo();
                        if (devinfo != null && !devinfo.HasError && devinfo.Data != null && devinfo.Data.ListTerminals != null)
                        {
                            _terminalList = devinfo.Data.ListTerminals;
                        }

                        // A pairing reply without errors returns true even when neither list could
                        // be loaded. Card payments then fail later, in GetPavoTerminalId or at the
                        // mediator lookup.
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                this._logger.LogError("PAIRING Error: " + ex.GetErrorMessage());
            }
            // Both a caught exception and an unsuccessful reply end here. Exceptions are logged,
            // but an unsuccessful reply is seen only in the "Paired" log line.
            return false;
        }

        /// <summary>
        /// Danışma ekranı yazdırır
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        private PavoTopPrintableItems PrintMessage(MessageItem msg)
        {
            // Converts one header or footer message into the device's printable item. A message
            // type not handled below, such as BARCODE or BITMAP, returns an item with no fields
            // set, which is why the document methods reject those types first.
            var printable = new PavoTopPrintableItems();
            if (msg.MsgType == MessageTypes.TEXT)
            {
                //TEXT BAS
                printable.type = "dText";
                printable.text = msg.Text;
                // Left alignment leaves the field unset, so the device's default alignment
                // applies.
                if (msg.Alignment == FontAlignment.CENTER)
                {
                    printable.alignment = "center";
                }
                else if (msg.Alignment == FontAlignment.RIGHT)
                {
                    printable.alignment = "right";
                }
                // Each enum value maps to the same number in points. A size not listed here leaves
                // fontSize at its default.
                switch (msg.Size)
                {
                    case FontSizes.SIZE_12:
                        printable.fontSize = 12;
                        break;
                    case FontSizes.SIZE_16:
                        printable.fontSize = 16;
                        break;
                    case FontSizes.SIZE_24:
                        printable.fontSize = 24;
                        break;
                    case FontSizes.SIZE_32:
                        printable.fontSize = 32;
                        break;
                    case FontSizes.SIZE_38:
                        printable.fontSize = 38;
                        break;
                    case FontSizes.SIZE_48:
                        printable.fontSize = 48;
                        break;
                    case FontSizes.SIZE_64:
                        printable.fontSize = 64;
                        break;
                    case FontSizes.SIZE_128:
                        printable.fontSize = 128;
                        break;
                }
                if (msg.IsBold)
                {
                    printable.fontWeight = "bold";
                }
            }
            else if (msg.MsgType == MessageTypes.LINE)
            {
                printable.type = "dLine";
                // A separator line uses the message's PavoLineWidth as the dash width and ignores
                // its text.
                printable.dashWidth = msg.PavoLineWidth;
            }
            else if (msg.MsgType == MessageTypes.SPACE)
            {
                printable.type = "dSpace";
                // A blank space uses PavoLineHeight as its height.
                printable.height = msg.PavoLineHeight;
            }
            else if (msg.MsgType == MessageTypes.QRCODE)
            {
                /*Qr code*/
                printable.type = "dQRCode";
                // The message text becomes the QR payload. Font size and bold do not apply to QR
                // items.
                printable.qrData = msg.Text;
                printable.size = msg.PavoQrSize;
                if (msg.Alignment == FontAlignment.CENTER)
                {
                    printable.alignment = "center";
                }
                else if (msg.Alignment == FontAlignment.RIGHT)
                {
                    printable.alignment = "right";
                }
            }
            return printable;
        }
        /// <summary>
        /// İşlem sonrasında statü kodlarını kontrol ediyor
        /// </summary>
        /// <param name="status"></param>
        private void ProcessStatus(int status)
        {
            // Turns the device's sale status into pass or fail by throwing. Callers run this after
            // copying the sale fields into the result, so on a throw the response still carries
            // SaleNumber and the other fields, but Success is not set to true and ErrorMsg holds
            // the message below.
            switch (status)
            {
                // A suspended sale is reported as a failure even though the device returned its
                // data.
                case 1:
                    throw new Exception("İşlem askıya alındı!");
                case 0:
                    throw new Exception("İşlem statüsü belirtilmemiş!");
                // This group of statuses shares the "transaction cancelled" message. For example,
                // status 7 makes the sale result carry that message as ErrorMsg.
                case 7:
                case 11:
                case 13:
                case 15:
                case 16:
                case 17:
                    throw new Exception("İşlemden vazgeçildi!");
                // These statuses let processing continue, so the caller marks the result
                // successful.
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                case 8:
                case 9:
                case 10:
                case 18:
                case 19:
                case 20:
                case 21:
                case 22:
                case 23:
                case 24:
                    /* Devam et */
                    break;
                // Any status outside the listed values fails with "status not found", so a status
                // value the device adds later is treated as an error until it is added here.
                default:
                    throw new Exception("İşlem statüsü bulunamadı!");
            }
        }
        /// <summary>
        /// Kart bankasının PAVO terminalini bulur
        /// </summary>
        /// <param name="acquierId"></param>
        /// <returns></returns>
        private List<string> GetPavoTerminalId(int acquierId)
        {
            // The list is null when StartPair was not called or the device info request failed.
            // The exception is caught by the outer handler of the document method, which turns it
            // into an error response.
            if (_terminalList == null)
                throw new Exception("PAVO Banka terminal listesi bulunamadı!");

            // Takes the first terminal whose AcquirerId equals the payment's BankaId. If there are
            // duplicates, later terminals for the same bank are never chosen.
            var term = _terminalList.FirstOrDefault(d => d.AcquirerId == acquierId);
            if (term == null)
                throw new Exception("PAVO Banka terminali bulunamadı!");

            // Returns a one-element list because the request field takes a list of terminal ids.
            return new List<string> { term.TerminalId };
        }
        /// <summary>
        /// Satış Belgesi Oluştur
        /// </summary>
        /// <returns></returns>
        private DocumentResponse CreateSaleDocument(DocumentRequest model)
        {
            // DocumentId is copied first so every response, including validation errors, can be
            // matched to its request.
            var result = new DocumentResponse();
            result.DocumentId = model.DocumentId;
            try
            {
                #region kontroller
                // All unsupported combinations are rejected before anything is sent. Each check
                // throws, and the catch below turns the first failure into an error response.
                try
                {
                    // Discounts are refused for GIDERPUSULASI documents, whether on any item or on
                    // the whole document.
                    if (model.DocType == OkcDocumentTypes.GIDERPUSULASI)
                    {
                        if ((model.Items != null && model.Items.Any(d => d.Discount != null)) || model.Discount != null)
                        {
                            throw new Exception("Gider pusulasında indirim desteklenmiyor.");
                        }
                    }
                    // Discount descriptions cannot be sent, so any item discount with non-empty
                    // text is refused.
                    if (model.Items != null && model.Items.Where(d => d.Discount != null && !d.Discount.Description.IsEmpty()).Count() > 0)
                    {
                        throw new Exception("İndirim açıklaması desteklenmiyor.");
                    }
                    // An item percentage discount of 0 is refused. The same check for value
                    // discounts follows.
                    if (model.Items != null && model.Items.Where(d => d.Discount != null && d.Discount.Type == OkcDiscountTypes.PERCENT && d.Discount.Percentage == 0).Count() > 0)
                    {
                        throw new Exception("Yüzdesel satır indirimi varken indirim değeri 0 olamaz.");
                    }
                    if (model.Items != null && model.Items.Where(d => d.Discount != null && d.Discount.Type == OkcDiscountTypes.VALUE && d.Discount.Amount == 0).Count() > 0)
                    {
                        throw new Exception("Tutarsal satır indirimi varken indirim değeri 0 olamaz.");
                    }
                    // The same description and zero-value checks repeat for the document-level
                    // discount.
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
                    // Header and footer messages may only use the types PrintMessage can map;
                    // barcode and bitmap are refused.
                    if (model.HeaderMessages != null)
                    {
                        if (model.HeaderMessages.Any(d => d.MsgType == MessageTypes.BARCODE || d.MsgType == MessageTypes.BITMAP))
                        {
                            throw new Exception("Kullanıcı mesajlarında bitmap ve barkod seçenekleri kullanılamaz.");
                        }
                    }
                    if (model.FooterMessages != null)
                    {
                        if (model.FooterMessages.Any(d => d.MsgType == MessageTypes.BARCODE || d.MsgType == MessageTypes.BITMAP))
                        {
                            throw new Exception("Kullanıcı mesajlarında bitmap ve barkod seçenekleri kullanılamaz.");
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Validation failures return without calling the device. Success is set to
                    // false explicitly.
                    result.Success = false;
                    result.ErrorMsg = ex.Message;
                    _logger.LogError(ex.Message);
                    return result;
                }
                #endregion
                // Builds the whole request in memory first. Nothing is posted until every item,
                // payment and message has been converted, so a failure part way through sends
                // nothing.
                var request = new PavoSaleRequest
                {
                    TransactionHandle = GetTransactionHandle(),
                    Sale = new PavoSaleRequestData
                    {
                        RefererApp = _appName,
                        RefererAppVersion = _appVersion,
                        MainDocumentType = model.DocType == OkcDocumentTypes.FIS || model.DocType == OkcDocumentTypes.EKUSATIS ? 1 : model.DocType == OkcDocumentTypes.GIDERPUSULASI ? 9 : -1,
                        SendEMailNotification = (model.PavoNotify != null && model.PavoNotify.SendEMailNotification == true) ? true : false,
                        SendPhoneNotification = (model.PavoNotify != null && model.PavoNotify.SendPhoneNotification == true) ? true : false,
                        NotificationEMail = (model.PavoNotify != null ? model.PavoNotify.NotificationEMail : ""),
                        NotificationPhone = (model.PavoNotify != null ? model.PavoNotify.NotificationPhone : ""),
                        SkipAmountCash = true,
                        AddedSaleItems = new List<PavoAddedSaleItem>(),
                        PaymentInformations = new List<PavoPaymentInformation>(),
                        ReceiptInformation = new PavoReceiptInformation(),
                        AllowedPaymentMediators = new List<PavoAllowedPaymentMediator>(),
                    }
                };
                //*****************
                //**SATIS BİLGİLERİ
                //*****************
                if (model.PavoCustomerInfo != null)
                {
                    // Customer fields are copied one-to-one. Without PavoCustomerInfo no
                    // CustomerParty is sent.
                    request.Sale.CustomerParty = new PavoCustomerParty
                    {
                        Address = model.PavoCustomerInfo.Address,
                        City = model.PavoCustomerInfo.City,
                        CompanyName = model.PavoCustomerInfo.CompanyName,
                        Country = model.PavoCustomerInfo.Country,
                        CustomerType = (int)model.PavoCustomerInfo.CustomerType,
                        District = model.PavoCustomerInfo.District,
                        EMail = model.PavoCustomerInfo.EMail,
                        FamilyName = model.PavoCustomerInfo.FamilyName,
                        FirstName = model.PavoCustomerInfo.FirstName,
                        MiddleName = model.PavoCustomerInfo.MiddleName,
                        Neighborhood = model.PavoCustomerInfo.Neighborhood,
                        Phone = model.PavoCustomerInfo.Phone,
                        TaxNumber = model.PavoCustomerInfo.TaxNumber,
                        TaxOfficeCode = model.PavoCustomerInfo?.TaxOfficeCode,
                        TaxOfficeName = model.PavoCustomerInfo?.TaxOfficeName
                    };
                }

                if (model.Items != null)
                {
                    foreach (var item in model.Items)
                    {
                        // Gross and total per line are both quantity times unit price. The
                        // discount is not subtracted here but sent as a PriceEffect, for example
                        // quantity 2 at price 15.5 gives 31 for both amounts.
                        var line = new PavoAddedSaleItem
                        {
                            Name = item.Name,
                            IsGeneric = false,
                            UnitCode = "C62",
                            TaxGroupCode = GetTaxCode(item.TaxRate, item.Konaklama),
                            Barcode = item.Barcode,
                            ItemQuantity = item.Quantity,
                            UnitPriceAmount = item.Price,
                            GrossPriceAmount = item.Quantity * item.Price,
                            TotalPriceAmount = item.Quantity * item.Price,
                        };
                        if (item.Discount != null)
                        {
                            // Type 1 marks a line-level effect. The document-level effect below
                            // uses type 2.
                            line.PriceEffect = new PavoPriceEffect
                            {
                                Type = 1 // İndirim
                            };
                            // Only one of Rate or Amount is set, depending on the discount type.
                            // The validation above ensures that whichever is set is not zero.
                            if (item.Discount.Type == OkcDiscountTypes.PERCENT)
                            {
                                line.PriceEffect.Rate = item.Discount.Percentage;
                            }
                            else if (item.Discount.Type == OkcDiscountTypes.VALUE)
                            {
                                line.PriceEffect.Amount = item.Discount.Amount;
                            }
                        }
                        request.Sale.AddedSaleItems.Add(line);
                    }
                    // The sale totals are the sums of the line amounts. Lines of 31 and 10 give 41
                    // for both GrossPrice and TotalPrice, because discounts are left to the
                    // device.
                    request.Sale.GrossPrice = request.Sale.AddedSaleItems.Sum(d => d.GrossPriceAmount);
                    request.Sale.TotalPrice = request.Sale.AddedSaleItems.Sum(d => d.TotalPriceAmount);
                }

                //global iskonto
                if (model.Discount != null)
                {
                    // The document-level discount uses type 2 and is also sent separately rather
                    // than deducted from TotalPrice.
                    request.Sale.PriceEffect = new PavoPriceEffect
                    {
                        Type = 2
                    };
                    if (model.Discount.Type == OkcDiscountTypes.PERCENT)
                    {
                        request.Sale.PriceEffect.Rate = model.Discount.Percentage;
                    }
                    else if (model.Discount.Type == OkcDiscountTypes.VALUE)
                    {
                        request.Sale.PriceEffect.Amount = model.Discount.Amount;
                    }
                }
                //*****************
                //**ÖDEME BİLGİLERİ
                //*****************
                foreach (var x in model.Payments)
                {
                    var payinfo = new PavoPaymentInformation
                    {
                        Amount = x.Amount
                    };
                    if (x.Type == PaymentTypes.CASH)
                    {
                        // First() throws when the device has no cash mediator or _mediatorsList is
                        // null. The outer catch then returns an error result.
                        var mediator = _mediatorsList.Where(d => d.PaymentTypeId == PavoPaymentTypes.CASH).First();
                        payinfo.Mediator = mediator.Id;
                    }
                    else if (x.Type == PaymentTypes.ACIKHESAP)
                    {
                        // Open account and bank transfer share the ACIKHESAP payment type on the
                        // device. They are told apart only by the mediator's exact Name text.
                        var mediator = _mediatorsList.FirstOrDefault(d => d.PaymentTypeId == PavoPaymentTypes.ACIKHESAP && d.Name == "Açık Hesap");
                        if (mediator == null)
                        {
                            // A missing open account mediator returns immediately with a message,
                            // and no request is posted.
                            result.Success = false;
                            result.ErrorMsg = "AÇIK HESAP ödeme tipi bulunamadı";
                            return result;
                        }
                        payinfo.Mediator = mediator.Id;
                    }
                    else if (x.Type == PaymentTypes.HAVALE)
                    {
                        // Matches the bank transfer mediator by its display name within the
                        // ACIKHESAP group.
                        var mediator = _mediatorsList.FirstOrDefault(d => d.PaymentTypeId == PavoPaymentTypes.ACIKHESAP && d.Name == "Havale/EFT");
                        if (mediator == null)
                        {
                            result.Success = false;
                            result.ErrorMsg = "HAVEL/EFT ödeme tipi bulunamadı";
                            return result;
                        }
                        payinfo.Mediator = mediator.Id;
                    }
                    else if (x.Type == PaymentTypes.CREDIT)
                    {
                        var mediator = _mediatorsList.Where(d => d.PaymentTypeId == PavoPaymentTypes.CREDITCARD).First();
                        payinfo.Mediator = mediator.Id;

                        // The bank is chosen by the payment's BankaId, which GetBankList filled
                        // from the acquirer ids. Each credit payment replaces SelectedTerminals,
                        // so with several credit payments the last one's bank is used.
                        request.Sale.SelectedTerminals = GetPavoTerminalId(x.BankaId);
                        if (x.QRCode)
                        {
                            // A QR payment restricts the card step to the "qr" slot.
                            request.Sale.SelectedSlots = new List<string> { "qr" };
                        }
                        // The installment count is sent only when it is above zero. Otherwise the
                        // field keeps its default.
                        if (x.Installment > 0)
                        {
                            request.Sale.InstallmentCount = (int)x.Installment;
                        }
                    }
                    // Payment types not handled above are still added, with the amount but no
                    // Mediator.
                    request.Sale.PaymentInformations.Add(payinfo);
                }
                //*****************
                //**MESAJLAR
                //*****************
                if (model.HeaderMessages != null)
                {
                    // Headers become the top printable items and footers the bottom ones, keeping
                    // their order. A null list sends no field at all.
                    request.Sale.TopPrintableItems = new List<PavoTopPrintableItems>();
                    foreach (var prnItem in model.HeaderMessages)
                    {
                        request.Sale.TopPrintableItems.Add(PrintMessage(prnItem));
                    }
                }
                if (model.FooterMessages != null)
                {
                    request.Sale.BottomPrintableItems = new List<PavoTopPrintableItems>();
                    foreach (var prnItem in model.FooterMessages)
                    {
                        request.Sale.BottomPrintableItems.Add(PrintMessage(prnItem));
                    }
                }
                this._logger.LogInfo("Sale: " + request.ToJson());
                try
                {
                    var jsonData = request.ToJson();
                    // This is the only network call for the sale. Pairing must have set _url,
                    // otherwise the path alone is posted.
                    var resp = PostData("/CompleteSale", jsonData);
                    this._logger.LogInfo("Sale Resp: " + resp.Result);
                    if (resp.Success)
                    {
                        // Removes a trailing space from that JSON key in the device's reply so it
                        // binds to the SaleInquieryLink property when parsed.
                        resp.Result = resp.Result.Replace("SaleInquieryLink ", "SaleInquieryLink");
                        PavoSaleResponse response = resp.Result.ParseJson<PavoSaleResponse>();
                        // A successful HTTP reply can still report HasError. In that case the
                        // device's Message becomes ErrorMsg.
                        if (!response.HasError && response.Data != null)
                        {
                            result.Time = response.Data.SaleDate;
                            result.SaleNumber = response.Data.SaleNumber;
                            result.FaturaUrl = response.Data.SaleInquieryLink;
                            // Only the first financial document is read for the invoice and
                            // document numbers.
                            var fatdoc = response.Data.FinancialDocuments?.FirstOrDefault();
                            if (fatdoc != null)
                            {
                                result.FaturaNo = fatdoc.InvoiceNo;
                                result.DocumentNo = fatdoc.DocumentNo;
                            }
                            // Runs after the result fields are filled. A throwing status skips the
                            // next line and lands in the inner catch, leaving Success false with
                            // the status message.
                            ProcessStatus(response.Data.StatusId);
                            result.Success = true;
                        }
                        else
                        {
                            result.Success = false;
                            result.ErrorMsg = response.Message;
                        }

                        this._logger.LogInfo(result.ToJson());
                        return result;
                    }
                    // An HTTP error status leaves Success at its default and copies the status,
                    // reason and body text into ErrorMsg.
                    result.ErrorMsg = resp.ErrorMsg;
                }
                catch (Exception ex)
                {
                    result.ErrorMsg = ex.Message;
                    this._logger.LogError("Sale Error: " + ex.GetErrorMessage());
                }

                this._logger.LogInfo(result.ToJson());
                return result;
            }
            catch (Exception ex)
            {
                // Catches failures while building the request, such as a missing mediator or
                // terminal, and returns them as an error response.
                result.Success = false;
                result.ErrorMsg = ex.Message;

                this._logger.LogInfo("Hata: " + result.ToJson());
                return result;
            }
        }

        /// <summary>
        /// İptal Belgesi Oluştur
        /// </summary>
        /// <returns></returns>
        private DocumentResponse CreateVoidDocument(DocumentRequest model)
        {
            // Cancels an earlier sale by its invoice number. The request must carry nothing else,
            // and all needed data comes from IadeFisi.
            var result = new DocumentResponse();
            result.DocumentId = model.DocumentId;

            #region kontroller
            try
            {
                // Any discount, items, payments or user messages cause a refusal, because a cancel
                // request has no fields for them.
                if (model.Discount != null)
                {
                    throw new Exception("İndirim desteklenmiyor.");
                }
                if (model.Items != null)
                {
                    throw new Exception("Ürün gönderilemez.");
                }
                if (model.Payments != null)
                {
                    throw new Exception("Ödeme bilgileri gönderilemez.");
                }
                if (model.HeaderMessages != null || model.FooterMessages != null)
                {
                    throw new Exception("Kullanıcı mesajı desteklenmiyor.");
                }
            }
            catch (Exception ex)
            {
                // Returns without posting. No outer try exists in this method, so later failures
                // outside the inner try propagate to the caller.
                result.Success = false;
                result.ErrorMsg = ex.Message;
                _logger.LogError(ex.Message);
                return result;
            }
            #endregion

            var handle = GetTransactionHandle();
            // IadeFisi must be non-null. It is read outside any try block, so a null value throws
            // out of CreateDocument.
            var request = new PavoVoidRequest
            {
                TransactionHandle = handle,
                Sale = new PavoVoidRequestData
                {
                    InvoiceNo = model.IadeFisi.PavoFaturaNo,
                    IsVoid = model.IadeFisi.Iptal,
                    ReceiptInformation = new PavoReceiptInformation()
                }
            };
            this._logger.LogInfo("Void: " + request.ToJson());
            try
            {
                var jsonData = request.ToJson();
                var resp = PostData("/CancelSale", jsonData);
                this._logger.LogInfo("Void result: " + resp.Result);
                if (resp.Success)
                {
                    // The cancel reply uses the same model as a sale reply. Unlike the sale path,
                    // the key is not altered before parsing.
                    PavoSaleResponse response = resp.Result.ParseJson<PavoSaleResponse>();
                    if (!response.HasError && response.Data != null)
                    {
                        result.Time = response.Data.SaleDate;
                        result.SaleNumber = response.Data.SaleNumber;
                        result.FaturaUrl = response.Data.SaleInquieryLink;
                        var fatdoc = response.Data.FinancialDocuments?.FirstOrDefault();
                        if (fatdoc != null)
                        {
                            result.FaturaNo = fatdoc.InvoiceNo;
                            result.DocumentNo = fatdoc.DocumentNo;
                            //Fatura url PavoFinancialDocument da geliyor
                            if (!fatdoc.InquiryLink.IsEmpty())
                            {
                                // When the financial document carries its own inquiry link, it
                                // replaces the sale-level link set above.
                                result.FaturaUrl = fatdoc.InquiryLink;
                            }
                        }

                        // The same status rules as a sale apply. A cancelled or suspended status
                        // turns the result into an error while keeping the numbers already copied.
                        ProcessStatus(response.Data.StatusId);
                        result.Success = true;
                    }
                    else
                    {
                        result.Success = false;
                        result.ErrorMsg = response.Message;
                    }

                    this._logger.LogInfo(result.ToJson());
                    return result;
                }
                // An HTTP error status leaves Success at its default and stores the formatted HTTP
                // error.
                result.ErrorMsg = resp.ErrorMsg;
            }
            catch (Exception ex)
            {
                result.ErrorMsg = ex.Message;
                this._logger.LogError("Void Error: " + ex.GetErrorMessage());
            }

            this._logger.LogInfo(result.ToJson());
            return result;
        }
        /// <summary>
        /// Tahsilat Belgesi Oluştur
        /// </summary>
        /// <returns></returns>
        private DocumentResponse CreateTahsilatDocument(DocumentRequest model)
        {
            // Records a current-account collection against an invoice. Discounts and items are
            // refused, while payments and PavoCariTahsilat are required.
            var result = new DocumentResponse();
            result.DocumentId = model.DocumentId;
            try
            {
                #region kontroller
                try
                {
                    // Unlike a sale, any discount is refused here, not only one with a description
                    // or zero value.
                    if (model.Discount != null)
                    {
                        throw new Exception("İndirim desteklenmiyor.");
                    }
                    if (model.Items != null)
                    {
                        throw new Exception("Ürün gönderilemez");
                    }
                    if (model.HeaderMessages != null)
                    {
                        if (model.HeaderMessages.Any(d => d.MsgType == MessageTypes.BARCODE || d.MsgType == MessageTypes.BITMAP))
                        {
                            throw new Exception("Kullanıcı mesajlarında bitmap ve barkod seçenekleri kullanılamaz.");
                        }
                    }
                    if (model.FooterMessages != null)
                    {
                        if (model.FooterMessages.Any(d => d.MsgType == MessageTypes.BARCODE || d.MsgType == MessageTypes.BITMAP))
                        {
                            throw new Exception("Kullanıcı mesajlarında bitmap ve barkod seçenekleri kullanılamaz.");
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
                #endregion

                // The request is built fully before sending. A null Payments or PavoCariTahsilat
                // throws while it is being built, and the outer catch returns an error.
                var request = new PavoCariTahsilatRequest
                {
                    TransactionHandle = GetTransactionHandle(),
                    Sale = new PavoCariTahsilatRequestData
                    {
                        RefererApp = _appName,
                        RefererAppVersion = _appVersion,

                        SendEMailNotification = (model.PavoNotify != null && model.PavoNotify.SendEMailNotification == true) ? true : false,
                        SendPhoneNotification = (model.PavoNotify != null && model.PavoNotify.SendPhoneNotification == true) ? true : false,
                        NotificationEMail = (model.PavoNotify != null ? model.PavoNotify.NotificationEMail : ""),
                        NotificationPhone = (model.PavoNotify != null ? model.PavoNotify.NotificationPhone : ""),
                        IntegrationSaleType = 3, // CURRENTSALE
                        TotalAmount = model.Payments.Sum(d => d.Amount),
                        SaleReason = model.PavoCariTahsilat.Description,
                        InvoiceData = new List<PavoInvoiceData> {
                            new PavoInvoiceData
                            {
                                InvoiceNo = model.PavoCariTahsilat.FaturaNo,
                                InvoiceDate = model.PavoCariTahsilat.FaturaTarihi.ToString("yyy-MM-dd")
                            }
                        },
                        SkipAmountCash = true,
                        PaymentInformations = new List<PavoPaymentInformation>(),
                        ReceiptInformation = new PavoReceiptInformation(),
                    }
                };
                // Customer data is optional and copied the same way as for a sale.
                if (model.PavoCustomerInfo != null)
                {
                    request.Sale.CustomerParty = new PavoCustomerParty
                    {
                        Address = model.PavoCustomerInfo.Address,
                        City = model.PavoCustomerInfo.City,
                        CompanyName = model.PavoCustomerInfo.CompanyName,
                        Country = model.PavoCustomerInfo.Country,
                        CustomerType = (int)model.PavoCustomerInfo.CustomerType,
                        District = model.PavoCustomerInfo.District,
                        EMail = model.PavoCustomerInfo.EMail,
                        FamilyName = model.PavoCustomerInfo.FamilyName,
                        FirstName = model.PavoCustomerInfo.FirstName,
                        MiddleName = model.PavoCustomerInfo.MiddleName,
                        Neighborhood = model.PavoCustomerInfo.Neighborhood,
                        Phone = model.PavoCustomerInfo.Phone,
                        TaxNumber = model.PavoCustomerInfo.TaxNumber,
                        TaxOfficeCode = model.PavoCustomerInfo?.TaxOfficeCode,
                        TaxOfficeName = model.PavoCustomerInfo?.TaxOfficeName
                    };
                }
                foreach (var x in model.Payments)
                {
                    var payinfo = new PavoPaymentInformation
                    {
                        Amount = x.Amount
                    };
                    // Only cash and credit payments get a mediator here. Other payment types are
                    // added with the amount and no mediator.
                    if (x.Type == PaymentTypes.CASH)
                    {
                        var mediator = _mediatorsList.Where(d => d.PaymentTypeId == PavoPaymentTypes.CASH).First();
                        payinfo.Mediator = mediator.Id;
                    }
                    else if (x.Type == PaymentTypes.CREDIT)
                    {
                        // As in a sale, the bank comes from BankaId and the last credit payment
                        // sets the terminal. Installments are not sent for collections.
                        var mediator = _mediatorsList.Where(d => d.PaymentTypeId == PavoPaymentTypes.CREDITCARD).First();
                        payinfo.Mediator = mediator.Id;

                        request.Sale.SelectedTerminals = GetPavoTerminalId(x.BankaId); //Ödeme yapılacak terminaller listesi
                        if (x.QRCode)
                        {
                            request.Sale.SelectedSlots = new List<string> { "qr" }; //QR kod ödemesi yapılacak slotlar (qr) 
                        }
                    }
                    request.Sale.PaymentInformations.Add(payinfo);
                }
                // Header and footer messages map to top and bottom printable items exactly as for
                // a sale.
                if (model.HeaderMessages != null)
                {
                    request.Sale.TopPrintableItems = new List<PavoTopPrintableItems>();
                    foreach (var prnItem in model.HeaderMessages)
                    {
                        request.Sale.TopPrintableItems.Add(PrintMessage(prnItem));
                    }
                }
                if (model.FooterMessages != null)
                {
                    request.Sale.BottomPrintableItems = new List<PavoTopPrintableItems>();
                    foreach (var prnItem in model.FooterMessages)
                    {
                        request.Sale.BottomPrintableItems.Add(PrintMessage(prnItem));
                    }
                }

                this._logger.LogInfo("Tahsilat: " + request.ToJson());
                try
                {
                    var jsonData = request.ToJson();
                    // Posts to a separate endpoint from sales. The reply is parsed with the sale
                    // response model.
                    var resp = PostData("/CurrentSale", jsonData);
                    this._logger.LogInfo("Tahsilat result: " + resp.Result);
                    if (resp.Success)
                    {
                        PavoSaleResponse response = resp.Result.ParseJson<PavoSaleResponse>();
                        if (!response.HasError && response.Data != null)
                        {
                            result.Time = response.Data.SaleDate;
                            result.SaleNumber = response.Data.SaleNumber;
                            result.FaturaUrl = response.Data.SaleInquieryLink;
                            var fatdoc = response.Data.FinancialDocuments?.FirstOrDefault();
                            if (fatdoc != null)
                            {
                                result.FaturaNo = fatdoc.InvoiceNo;
                                result.DocumentNo = fatdoc.DocumentNo;
                            }

                            // The status check after filling the fields follows the sale path. A
                            // rejected status leaves Success false with the status message.
                            ProcessStatus(response.Data.StatusId);
                            result.Success = true;
                        }
                        else
                        {
                            result.Success = false;
                            result.ErrorMsg = response.Message;
                        }
                        this._logger.LogInfo(result.ToJson());
                        return result;
                    }
                    // An HTTP error status leaves Success unset and stores the formatted error.
                    result.ErrorMsg = resp.ErrorMsg;
                }
                catch (Exception ex)
                {
                    result.ErrorMsg = ex.Message;
                    this._logger.LogError("Tahsilat Error: " + ex.GetErrorMessage());
                }

                this._logger.LogInfo(result.ToJson());
                return result;
            }
            catch (Exception ex)
            {
                // Catches failures while building the request, such as a missing cash or card
                // mediator or an unknown bank id.
                result.Success = false;
                result.ErrorMsg = ex.Message;

                this._logger.LogInfo("Hata: " + result.ToJson());
                return result;
            }
        }
        /// <summary>
        /// Belge oluşturur
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public DocumentResponse CreateDocument(DocumentRequest model)
        {
            // CARIHESAP_TAHSILAT goes to the collection path and IADE_FISI to the cancel path.
            // Every other type, including unsupported ones, goes to the sale path, where it is
            // sent with document type -1.
            if (model.DocType == OkcDocumentTypes.CARIHESAP_TAHSILAT)
            {
                return CreateTahsilatDocument(model);
            }
            else if (model.DocType == OkcDocumentTypes.IADE_FISI)
            {
                return CreateVoidDocument(model);
            }
            return CreateSaleDocument(model);
        }

        /// <summary>
        /// Banka listesi döner
        /// </summary>
        /// <returns></returns>
        public BankList GetBankList()
        {
            // Always returns a list object, which is empty when pairing has not loaded the needed
            // data.
            var bankList = new BankList
            {
                Items = new List<BankItem>()
            };
            if (_mediatorsList != null)
            {
                // Banks are listed only when the device offers a credit card mediator and the
                // terminal list was loaded.
                if (_mediatorsList.Any(d => d.PaymentTypeId == PavoPaymentTypes.CREDITCARD) && _terminalList != null)
                {
                    foreach (var term in _terminalList)
                    {
                        // BankaId holds the acquirer id. CreateSaleDocument and
                        // CreateTahsilatDocument pass it back to GetPavoTerminalId to select the
                        // terminal.
                        bankList.Items.Add(new BankItem
                        {
                            BankaId = term.AcquirerId,
                            Name = term.AcquirerName,
                            PavoTerminalId = term.TerminalId
                        });
                    }
                }
            }
            return bankList;
        }
        /// <summary>
        /// Yemek ödeme tipleri listesi döner
        /// </summary>
        /// <returns></returns>
        public BankList GetYemekList()
        {
            // Lists the food card mediators in the same BankList shape used for banks.
            var bankList = new BankList
            {
                Items = new List<BankItem>()
            };
            if (_mediatorsList != null)
            {
                if (_mediatorsList.Any(d => d.PaymentTypeId == PavoPaymentTypes.FOOD))
                {
                    foreach (var yem in _mediatorsList.Where(d => d.PaymentTypeId == PavoPaymentTypes.FOOD))
                    {
                        // BankaId holds the mediator Id here, not an acquirer id, so these entries
                        // cannot be used to pick a card terminal.
                        bankList.Items.Add(new BankItem
                        {
                            BankaId = yem.Id,
                            Name = yem.Name
                        });
                    }
                }
            }
            return bankList;
        }
        /// <summary>
        /// Rapor isteği gönderir
        /// ReportTypes
        /// {
        ///SmallUserReport
        ///XReport
        ///ZReport
        ///MatchedPointReport
        ///SmallZReport
        ///MarketplaceReport
        ///}
        /// </summary>
        private PavoReportResponse SendReport(string reportName)
        {
            // The report name is sent as a string and is not checked against the names listed
            // above.
            var request = new PavoReportRequest
            {
                TransactionHandle = GetTransactionHandle(),
                ReportType = reportName
            };
            this._logger.LogInfo("Report Req: " + request.ToJson());
            try
            {
                var jsonData = request.ToJson();
                var resp = PostData("/CreateReport", jsonData);
                this._logger.LogInfo("Report Res: " + resp.Result);
                if (resp.Success)
                {
                    return resp.Result.ParseJson<PavoReportResponse>(); ;
                }
                // Returns null on an HTTP error status or an exception. The report methods then
                // fail on resp.HasError, and their own catch turns that into false.
                return null;
            }
            catch (Exception ex)
            {
                this._logger.LogError("Report Error: " + ex.GetErrorMessage());
                return null;
            }
        }
        /// <summary>
        /// X Raporu gönderir
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool SendXReport(OkcZFisBilgi model)
        {
            try
            {
                // Requests an X report.
                var resp = SendReport("XReport");
                // Success needs no error flag, a transaction handle and report data. A null reply
                // throws here and is caught below.
                if (!resp.HasError && resp.TransactionHandle != null && resp.Data != null)
                {
                    //OK
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Z Raporu sırasında hata oluştu.");
                return false;
            }
        }
        /// <summary>
        /// Z Raporu gönderir
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        public bool SendZReport(OkcZFisBilgi model)
        {
            try
            {
                // Requests a Z report. The success rules are the same as for the X report.
                var resp = SendReport("ZReport");
                if (!resp.HasError && resp.TransactionHandle != null  && resp.Data != null)
                {
                    //OK
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Z Raporu sırasında hata oluştu.");
                return false;
            }
        }
        /// <summary>
        /// Gün sonu gönderir
        /// </summary>
        /// <returns></returns>
        public bool SendEndOfDay()
        {
            // The end-of-day request asks the device to print, to return no receipt image and to
            // use the summary form.
            var request = new PavoEodRequest
            {
                TransactionHandle = GetTransactionHandle(),
                Sale = new PavoEodRequestInfo
                {
                    AdditionalInfo = new PavoEodRequestAdditional
                    {
                        print = true,
                        receiptImage = false,
                        useSummary = true,
                    }
                }
            };
            this._logger.LogInfo("EOD: " + request.ToJson());
            try
            {
                var jsonData = request.ToJson();
                // End of day has its own endpoint and reply model. Success needs only no error and
                // a transaction handle.
                var resp = PostData("/PerformBatchEod", jsonData);
                this._logger.LogInfo("EOD: " + resp.Result);
                if (resp.Success)
                {
                    PavoEodResponse result = resp.Result.ParseJson<PavoEodResponse>(); ;
                    if (!result.HasError && result.TransactionHandle != null)
                    {
                        //OK
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                this._logger.LogError("EOD Error: " + ex.GetErrorMessage());
            }
            // Both HTTP failures and caught exceptions end here and report false.
            return false;
        }
        /// <summary>
        /// Pavoyu yeniden başlatma komutu gönderir
        /// </summary>
        /// <returns></returns>
        public bool Reboot()
        {
            // Reboot carries only a transaction handle. A true result means only that the device
            // accepted the command.
            PavoRequestBase request = new PavoRequestBase
            {
                TransactionHandle = GetTransactionHandle()
            };
            this._logger.LogInfo("Reboot: " + request.ToJson());
            try
            {
                var jsonData = request.ToJson();
                var resp = PostData("/RebootDevice", jsonData);
                this._logger.LogInfo("Reboot: " + resp.Result);
                if (resp.Success)
                {
                    // As in pairing, a parsed reply with an error or without a transaction handle
                    // falls through to false.
                    PavoResponseBase result = resp.Result.ParseJson<PavoResponseBase>(); ;
                    if (!result.HasError && result.TransactionHandle != null)
                    {
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                this._logger.LogError("Reboot Error: " + ex.GetErrorMessage());
            }
            return false;
        }

        /// <summary>
        /// This connector keeps no open connection to release. Close always throws, so callers must
        /// not rely on it to clean up.
        /// </summary>
        public bool Close()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Reachability cannot be tested this way. Ping always throws rather than returning false,
        /// so callers must catch the exception.
        /// </summary>
        public bool Ping()
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Cash drawer, department and tax table operations are not offered through this device and
        /// throw on every call.
        /// </summary>
        public bool OpenDrawer()
        {
            throw new NotSupportedException();
        }
        public bool SetDepartments(OkcDepartmantList model)
        {
            throw new NotSupportedException();
        }
        public bool SetTaxes(OkcTaxList model)
        {
            throw new NotSupportedException();
        }
        public OkcDepartmantList GetDepartments()
        {
            throw new NotSupportedException();
        }
        public OkcTaxList GetTaxes()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Reprinting the last receipt or a given receipt, and loading parameters, are not offered
        /// and always throw.
        /// </summary>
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
        /// <summary>
        /// Electronic journal reports are not available here. Only the X and Z reports through
        /// SendReport are sent.
        /// </summary>
        public bool SendEkuReport(OkcZFisBilgi model)
        {
            throw new NotSupportedException();
        }

        public bool SendEkuOzetReport(OkcZFisBilgi model)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Pairing for this device goes only through StartPair with an IP, a port and a serial
        /// number. The other pairing and server entry points always throw.
        /// </summary>
        public bool StartPair_Ingenico()
        {
            throw new NotSupportedException();
        }
        public void StartIngenicoServer(string ip = null, string port = null)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Uploading a logo is not offered and always throws.
        /// </summary>
        public bool UploadLogo()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The parameterless void always throws. Cancelling a sale goes through CreateDocument with
        /// an IADE_FISI request instead.
        /// </summary>
        public bool VoidDocument()
        {
            throw new NotSupportedException();
        }
    }
}
