// Stand-in for the Ingenico GMP driver (GMPSmartDLL) and the fiscal device behind it, which are a
// native vendor library and a device that can't be had here. Compiled into the helper beside its
// own GmpSampleSim files, with only the members IngenicoClient and UtilityTools call.
// The device address is read from gmp.xml (//INTERFACE/IP and Port) in the working directory; the
// interface list and the echo open a real TCP connection to it, so a wrong address fails pairing.
// The device (tax rates, departments, bank and meal-card applications, the open transaction with
// its items, discounts and payments, receipt and Z numbers, date and time) is kept in memory.
// The batch is real: each prepare_ call writes one command record (a TLV whose value is the
// command's parameters as JSON), gmpSetTLV_HLEx / gmpReadTLVtag / gmpReadTLVlen_HL write and read
// TLVs (a tag of 1 byte, or 3 when its first byte has the low five bits set, then a 2-byte length,
// high byte first), and FP3_MultipleCommand reads the records back and applies them in order.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Xml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GmpSampleSim
{
    public enum ECurrency { CURRENCY_TL = 949 }
    public enum E_AllowedInput { GMP_EXT_DEVICE_P_SWIPE_INSERT_QR_TAP_RETRY = 0x1F }
    public enum ItemType { SATIS = 1 }
    public enum ItemSubType { NORMAL = 0 }
    public enum TTicketType { TProcessSale, TInvoice, TYemekceki, TGiderPusulasi, TCariHesap, TRefund, TZReport }
    public enum TransactionFlags { FE_PRINTED = 0x1, FE_PRINTED_BMF = 0x2, FE_PRINTED_POST_FP3PRINT = 0x4 }
    public enum EPaymentSubtypes
    {
        PAYMENT_SUBTYPE_SALE = 1, PAYMENT_SUBTYPE_INSTALMENT_SALE = 2, PAYMENT_SUBTYPE_PROCESS_ON_POS = 3,
        PAYMENT_SUBTYPE_ADVANCE_REFUND = 4, PAYMENT_SUBTYPE_INSTALLMENT_REFUND = 5, PAYMENT_SUBTYPE_REFERENCED_REFUND = 6,
        PAYMENT_SUBTYPE_REFERENCED_REFUND_WITH_CARD = 7, PAYMENT_SUBTYPE_REFERENCED_REFUND_WITHOUT_CARD = 8
    }

    public struct ST_TIME { }
    public class ST_ECHO { }
    public class ST_GMP_PAIR_RESP { }
    public struct ST_TAX_RATE { public ushort taxRate; }
    public struct ST_PAYMENT_APPLICATION_INFO { public ushort u16AppId; public ushort u16BKMId; public byte[] name; }

    public class ST_GMP_PAIR
    {
        public string szExternalDeviceBrand, szExternalDeviceModel, szExternalDeviceSerialNumber, szEcrSerialNumber, szProcOrderNumber, szProcDate, szProcTime;
    }

    public class ST_DEPARTMENT
    {
        public string szDeptName;
        public byte u8TaxIndex, bLuchVoucher;
        public ECurrency iCurrencyType;
        public EItemUnitTypes iUnitType;
        public ulong u64Limit, u64Price;
    }

    public class ST_ITEM
    {
        public byte type, subType, deptIndex, unitType, pluPriceIndex, countPrecition;
        public uint amount, currency, count;
        public string name, barcode;
    }

    public class ST_USER_MESSAGE { public ushort len; public string message; public uint flag; }
    public class ST_INVIOCE_INFO { public byte source; public byte[] no, tck_no, vk_no, date; }

    public class ST_GIDER_PUSULASI
    {
        public string AliciUnvan, AliciAdres, AliciAdiSoyadi, SaticiAdiSoyadi, FaturaTarih, FaturaSeri, FaturaSira;
        public bool KDVDahil;
    }

    public class _ST_PAYMENT_REQUEST_ORGINAL_DATA
    {
        public byte[] rrn, referenceCodeOfTransaction, AuthorizationCode, MerchantId;
        public byte[] TransactionDate = new byte[5];
        public ushort NumberOfinstallments;
        public byte TransactionType;
    }

    public class ST_PAYMENT_REQUEST
    {
        public uint transactionFlag, typeOfPayment, subtypeOfPayment, payAmount, payAmountBonus, payAmountCurrencyCode, batchNo, stanNo;
        public ushort numberOfinstallments, bankBkmId, LoyaltyServiceId;
        public byte AllowedInput;
        public byte[] terminalId;
        public _ST_PAYMENT_REQUEST_ORGINAL_DATA OrgTransData;
    }

    public class ST_PAYMENT_ERR_MESSAGE { public string ErrorCode, ErrorMsg, AppErrorCode, AppErrorMsg; }
    public class ST_BANK_SUB_PAYMENT_INFO { public uint amount; }

    public class ST_BANK_PAYMENT_INFO
    {
        public string authorizeCode, bankName, merchantId, rrn, terminalId;
        public ushort bankBkmId, numberOfInstallments;
        public uint batchNo, stan;
        public ST_BANK_SUB_PAYMENT_INFO[] stBankSubPaymentInfo;
        public ST_PAYMENT_ERR_MESSAGE stPaymentErrMessage;
    }

    public class ST_PAYMENT
    {
        public uint typeOfPayment, subtypeOfPayment, payAmount;
        public ST_BANK_PAYMENT_INFO stBankPayment;
    }

    public class ST_PAYMENT_RESPONSE : ST_PAYMENT { }

    public class ST_TICKET
    {
        public uint TransactionFlags, ZNo, FNo;
        public string szTicketDate, szTicketTime;
        public ST_PAYMENT[] stPayment = new ST_PAYMENT[0];
    }

    public class ST_MULTIPLE_RETURN_CODE { public ushort indexOfSubCommand; public uint subCommand, retcode; }

    public static class GMP_Tools
    {
        public static byte[] GetBytesFromString(string text) => Encoding.UTF8.GetBytes(text);

        /// <summary>The text up to the first zero byte.</summary>
        public static string GetStringFromBytes(byte[] bytes)
        {
            if (bytes == null) return "";
            var end = Array.IndexOf(bytes, (byte)0);
            return Encoding.UTF8.GetString(bytes, 0, end < 0 ? bytes.Length : end);
        }

        public static string SetEncoding(byte[] bytes) => GetStringFromBytes(bytes);
    }

    public static class GMPSmartDLL
    {
        internal const uint OK = 0, ERR_NO_INTERFACE = 61451, ERR_INDEX = 2009, ERR_SEQUENCE = 2080, ERR_BANKING = 2085,
            ERR_NO_TRX = 2317, ERR_NOT_PAID = 2090, ERR_DEPARTMENT = 2091, ERR_DISCOUNT = 2092, ERR_TICKET_OPEN = 2093, ERR_RECEIPT = 2094, ERR_PAID = 2095;

        static readonly Dictionary<uint, string> Messages = new Dictionary<uint, string>
        {
            { OK, "İşlem başarılı" }, { ERR_NO_INTERFACE, "Cihaza bağlanılamadı" }, { ERR_INDEX, "Ödeme sırası bulunamadı" },
            { ERR_SEQUENCE, "Cihazda açık işlem var" }, { ERR_BANKING, "Banka işlemi başarısız" }, { ERR_NO_TRX, "Cihazda açık işlem yok" },
            { ERR_NOT_PAID, "Ödeme tamamlanmadı" }, { ERR_DEPARTMENT, "Geçersiz departman" }, { ERR_DISCOUNT, "İndirim tutarı geçersiz" },
            { ERR_TICKET_OPEN, "Açık fiş varken rapor alınamaz" }, { ERR_RECEIPT, "Fiş bulunamadı" }, { ERR_PAID, "Ödeme tamamlandı" },
        };

        internal static readonly object Sync = new object();
        internal static uint Interface;
        internal static ST_TAX_RATE[] Taxes = new ushort[] { 0, 100, 1000, 2000, 0, 0, 0, 0 }.Select(r => new ST_TAX_RATE { taxRate = r }).ToArray();
        internal static ST_DEPARTMENT[] Departments = Enumerable.Range(0, 12).Select(i => new ST_DEPARTMENT { u8TaxIndex = 3 }).ToArray();
        internal static readonly (ushort Id, ushort Bkm, string Name)[] Banks = { (1, 62, "GARANTI"), (2, 64, "IS BANKASI"), (3, 46, "AKBANK") };
        internal static readonly (ushort Id, ushort Bkm, string Name)[] MealCards = { (11, 901, "SODEXO"), (12, 902, "MULTINET") };
        internal static Ticket Open;
        internal static uint ZNo = 1, LastFNo, Stan;
        static ulong _nextHandle = 1;
        internal static Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();

        internal class Ticket
        {
            public ulong Handle;
            public uint FNo, Flags;
            public bool Voided;
            public TTicketType Type;
            public List<long> Lines = new List<long>();
            public long FooterDiscount;
            public List<ST_PAYMENT> Payments = new List<ST_PAYMENT>();
            public List<string> Messages = new List<string>();
            public long Total => Lines.Sum() - FooterDiscount;
            public long Paid => Payments.Sum(p => (long)p.payAmount);
        }

        /// <summary>Opens and closes a TCP connection to the address in gmp.xml.</summary>
        internal static bool Reach()
        {
            try
            {
                var doc = new XmlDocument();
                doc.Load("gmp.xml");
                using (var client = new TcpClient())
                {
                    var connect = client.ConnectAsync(doc.SelectSingleNode("//INTERFACE/IP").InnerText, int.Parse(doc.SelectSingleNode("//INTERFACE/Port").InnerText));
                    return connect.Wait(5000) && client.Connected;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>OK when iface is the paired interface and hTrx the open transaction.</summary>
        internal static uint Check(uint iface, ulong? hTrx = null)
        {
            if (iface == 0 || iface != Interface) return ERR_NO_INTERFACE;
            if (hTrx != null && (Open == null || Open.Handle != hTrx)) return ERR_NO_TRX;
            return OK;
        }

        internal static ST_TICKET Snapshot(Ticket ticket)
        {
            var now = DateTime.Now;
            return new ST_TICKET
            {
                ZNo = ZNo, FNo = ticket?.FNo ?? LastFNo, TransactionFlags = ticket?.Flags ?? 0,
                szTicketDate = now.ToString("yyMMdd"), szTicketTime = now.ToString("HHmmss"),
                stPayment = ticket?.Payments.ToArray() ?? new ST_PAYMENT[0]
            };
        }

        public static uint FP3_GetInterfaceHandleList(uint[] handles, uint max)
        {
            lock (Sync)
            {
                Interface = max > 0 && Reach() ? 1u : 0u;
                if (Interface == 0) return 0;
                handles[0] = Interface;
                return 1;
            }
        }

        public static uint FP3_GetInterfaceID(uint iface, byte[] id, uint len)
        {
            var text = Encoding.ASCII.GetBytes("TCP" + iface);
            Array.Copy(text, id, Math.Min(text.Length, (int)len));
            return Check(iface);
        }

        public static void GetErrorMessage(uint code, byte[] buffer)
        {
            var text = Encoding.UTF8.GetBytes(Messages.TryGetValue(code, out var m) ? m : "Hata");
            Array.Copy(text, buffer, Math.Min(text.Length, buffer.Length - 1));
        }

        public static uint FP3_Start(uint iface, ref ulong hTrx, int background, byte[] uniqueId, int uniqueIdLen, byte[] tsmSign, int tsmSignLen, byte[] data, int dataLen, int timeout)
        {
            lock (Sync)
            {
                var ret = Check(iface);
                if (ret != OK) return ret;
                if (Open != null)
                {
                    hTrx = Open.Handle;
                    return ERR_SEQUENCE;
                }
                Open = new Ticket { Handle = _nextHandle++, FNo = LastFNo + 1 };
                hTrx = Open.Handle;
                return OK;
            }
        }

        /// <summary>
        /// A ticket with sales closes only when it is paid in full or voided, and then uses up its
        /// receipt number; an empty one closes without a number.
        /// </summary>
        public static uint FP3_Close(uint iface, ulong hTrx, int timeout)
        {
            lock (Sync)
            {
                var ret = Check(iface, hTrx);
                if (ret != OK) return ret;
                if (Open.Lines.Count > 0 && !Open.Voided && Open.Paid < Open.Total) return ERR_NOT_PAID;
                if (Open.Lines.Count > 0) LastFNo = Open.FNo;
                Open = null;
                return OK;
            }
        }

        public static uint FP3_OptionFlags(uint iface, ulong hTrx, ref ulong flags, uint mask, uint subCommand, int timeout)
        {
            lock (Sync)
            {
                var ret = Check(iface, hTrx);
                if (ret == OK) flags = Open.Flags & mask;
                return ret;
            }
        }

        static uint Print(uint iface, ulong hTrx, TransactionFlags flag)
        {
            lock (Sync)
            {
                var ret = Check(iface, hTrx);
                if (ret != OK) return ret;
                if (Open.Paid < Open.Total) return ERR_NOT_PAID;
                Open.Flags |= (uint)flag;
                return OK;
            }
        }

        /// <summary>
        /// In this stub these only set a flag on the open ticket once it is fully paid and print
        /// nothing, unlike the driver, which has the device print that part of the receipt.
        /// </summary>
        public static uint FP3_PrintTotalsAndPayments(uint iface, ulong hTrx, int timeout) => Print(iface, hTrx, TransactionFlags.FE_PRINTED);
        public static uint FP3_PrintBeforeMF(uint iface, ulong hTrx, int timeout) => Print(iface, hTrx, TransactionFlags.FE_PRINTED_BMF);
        public static uint FP3_PrintMF(uint iface, ulong hTrx, int timeout) => Print(iface, hTrx, TransactionFlags.FE_PRINTED_POST_FP3PRINT);

        /// <summary>
        /// Only checks the interface in this stub; the driver makes the device open its cash
        /// drawer.
        /// </summary>
        public static uint FP3_FunctionOpenDrawer(uint iface)
        {
            lock (Sync) return Check(iface);
        }

        /// <summary>
        /// In this stub the bytes go only into the in-memory Files map, whereas the driver writes
        /// the file to the device.
        /// </summary>
        public static uint FP3_FileSystem_FileWrite(uint iface, byte[] fileName, int offset, int flags, byte[] buffer, short length)
        {
            lock (Sync)
            {
                var ret = Check(iface);
                if (ret != OK) return ret;
                var name = Encoding.UTF8.GetString(fileName);
                Files.TryGetValue(name, out var file);
                var grown = new byte[Math.Max(file?.Length ?? 0, offset + length)];
                file?.CopyTo(grown, 0);
                Array.Copy(buffer, 0, grown, offset, length);
                Files[name] = grown;
                return OK;
            }
        }

        public static int gmpSetTLV_HLEx(byte[] buffer, int offset, int max, uint tag, byte[] value, ushort length)
        {
            var tagBytes = tag > 0xFF ? new[] { (byte)(tag >> 16), (byte)(tag >> 8), (byte)tag } : new[] { (byte)tag };
            var total = tagBytes.Length + 2 + length;
            if (total > max) return 0;
            tagBytes.CopyTo(buffer, offset);
            buffer[offset + tagBytes.Length] = (byte)(length >> 8);
            buffer[offset + tagBytes.Length + 1] = (byte)length;
            Array.Copy(value, 0, buffer, offset + tagBytes.Length + 2, length);
            return total;
        }

        public static int gmpReadTLVtag(ref uint tag, byte[] buffer, int offset)
        {
            if ((buffer[offset] & 0x1F) != 0x1F)
            {
                tag = buffer[offset];
                return 1;
            }
            tag = (uint)(buffer[offset] << 16 | buffer[offset + 1] << 8 | buffer[offset + 2]);
            return 3;
        }

        public static int gmpReadTLVlen_HL(ref ushort length, byte[] buffer, int offset)
        {
            length = (ushort)(buffer[offset] << 8 | buffer[offset + 1]);
            return 2;
        }

        /// <summary>Command record tags.</summary>
        internal const byte CMD_START = 1, CMD_OPTION_FLAGS = 2, CMD_TICKET_HEADER = 3, CMD_ITEM_SALE = 4, CMD_MINUS = 5, CMD_DEC = 6,
            CMD_USER_MESSAGE = 7, CMD_USER_MESSAGE_EX = 8, CMD_INVOICE = 9, CMD_GIDER_PUSULASI = 10;

        internal static int Record(byte[] buffer, int max, byte command, object parameters)
        {
            var json = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(parameters));
            return gmpSetTLV_HLEx(buffer, 0, max, command, json, (ushort)json.Length);
        }

        public static int prepare_Start(byte[] buffer, int max, byte[] uniqueId, int uniqueIdLen, byte[] tsmSign, int tsmSignLen, byte[] data, int dataLen)
            => Record(buffer, max, CMD_START, new { });

        public static int prepare_OptionFlags(byte[] buffer, int max, ulong mask, ulong subCommand)
            => Record(buffer, max, CMD_OPTION_FLAGS, new { mask, subCommand });

        public static int prepare_TicketHeader(byte[] buffer, int max, TTicketType type)
            => Record(buffer, max, CMD_TICKET_HEADER, new { type });

        public static int prepare_Minus_Ex(byte[] buffer, int max, uint amount, byte[] text, ushort index)
            => Record(buffer, max, CMD_MINUS, new { amount, index, text = GMP_Tools.GetStringFromBytes(text) });

        public static int prepare_Dec(byte[] buffer, int max, byte percentage, ushort index)
            => Record(buffer, max, CMD_DEC, new { percentage, index });
    }

    public static class Json_GMPSmartDLL
    {
        const ushort FOOTER = 0xFFFF;

        /// <summary>
        /// The echo structure is left unfilled in this stub, unlike the driver, which fills it with
        /// the device's reply. Here only the interface check and a fresh TCP connect decide the
        /// result.
        /// </summary>
        public static uint FP3_Echo(uint iface, ref ST_ECHO echo, int timeout)
        {
            lock (GMPSmartDLL.Sync)
            {
                var ret = GMPSmartDLL.Check(iface);
                return ret == GMPSmartDLL.OK && !GMPSmartDLL.Reach() ? GMPSmartDLL.ERR_NO_INTERFACE : ret;
            }
        }

        /// <summary>
        /// Ignores the pairing data and leaves response unfilled in this stub, whereas the driver
        /// sends the pairing request to the device and fills in its answer.
        /// </summary>
        public static uint FP3_StartPairingInit(uint iface, ref ST_GMP_PAIR pair, ref ST_GMP_PAIR_RESP response, int timeout)
        {
            lock (GMPSmartDLL.Sync) return GMPSmartDLL.Check(iface);
        }

        public static uint FP3_GetTaxRates_Ex(uint iface, byte start, ref int internalIndex, ref int read, ref ST_TAX_RATE[] rates, int max)
        {
            lock (GMPSmartDLL.Sync)
            {
                var ret = GMPSmartDLL.Check(iface);
                if (ret != GMPSmartDLL.OK) return ret;
                read = Math.Min(max, GMPSmartDLL.Taxes.Length - start);
                Array.Copy(GMPSmartDLL.Taxes, start, rates, start, read);
                return ret;
            }
        }

        public static uint FP3_GetDepartments_Ex(uint iface, byte start, ref int response, ref int read, ref ST_DEPARTMENT[] departments, int max)
        {
            lock (GMPSmartDLL.Sync)
            {
                var ret = GMPSmartDLL.Check(iface);
                if (ret != GMPSmartDLL.OK) return ret;
                read = Math.Min(max, GMPSmartDLL.Departments.Length - start);
                for (var i = start; i < start + read; i++)
                    departments[i] = Copy(GMPSmartDLL.Departments[i]);
                return ret;
            }
        }

        /// <summary>The device keeps its own copy of a department, apart from the caller's.</summary>
        static ST_DEPARTMENT Copy(ST_DEPARTMENT department) => JsonConvert.DeserializeObject<ST_DEPARTMENT>(JsonConvert.SerializeObject(department));

        public static uint FP3_SetDepartments(uint iface, ref ST_DEPARTMENT[] departments, int count, string password)
        {
            lock (GMPSmartDLL.Sync)
            {
                var ret = GMPSmartDLL.Check(iface);
                if (ret != GMPSmartDLL.OK) return ret;
                if (departments.Take(count).Any(d => d.u8TaxIndex >= GMPSmartDLL.Taxes.Length)) return GMPSmartDLL.ERR_DEPARTMENT;
                for (var i = 0; i < count && i < GMPSmartDLL.Departments.Length; i++)
                    GMPSmartDLL.Departments[i] = Copy(departments[i]);
                return ret;
            }
        }

        static uint Applications((ushort Id, ushort Bkm, string Name)[] apps, uint iface, ref byte total, ref byte returned, ST_PAYMENT_APPLICATION_INFO[] info, int max)
        {
            lock (GMPSmartDLL.Sync)
            {
                var ret = GMPSmartDLL.Check(iface);
                if (ret != GMPSmartDLL.OK) return ret;
                total = (byte)apps.Length;
                returned = (byte)Math.Min(apps.Length, max);
                for (var i = 0; i < returned; i++)
                    info[i] = new ST_PAYMENT_APPLICATION_INFO { u16AppId = apps[i].Id, u16BKMId = apps[i].Bkm, name = GMP_Tools.GetBytesFromString(apps[i].Name) };
                return ret;
            }
        }

        public static uint FP3_GetPaymentApplicationInfo(uint iface, ref byte total, ref byte returned, ref ST_PAYMENT_APPLICATION_INFO[] info, int max)
            => Applications(GMPSmartDLL.Banks, iface, ref total, ref returned, info, max);

        public static uint FP3_GetVasApplicationInfo(uint iface, ref byte total, ref byte returned, ref ST_PAYMENT_APPLICATION_INFO[] info, int max)
            => Applications(GMPSmartDLL.MealCards, iface, ref total, ref returned, info, max);

        public static int prepare_ItemSale(byte[] buffer, int max, ref ST_ITEM item)
            => GMPSmartDLL.Record(buffer, max, GMPSmartDLL.CMD_ITEM_SALE, item);

        public static int prepare_PrintUserMessage(byte[] buffer, int max, ref ST_USER_MESSAGE[] messages, int count)
            => GMPSmartDLL.Record(buffer, max, GMPSmartDLL.CMD_USER_MESSAGE, messages.Take(count));

        public static int prepare_PrintUserMessage_Ex(byte[] buffer, int max, ref ST_USER_MESSAGE[] messages, int count)
            => GMPSmartDLL.Record(buffer, max, GMPSmartDLL.CMD_USER_MESSAGE_EX, messages.Take(count));

        public static int prepare_SetInvoice(byte[] buffer, int max, ref ST_INVIOCE_INFO invoice)
            => GMPSmartDLL.Record(buffer, max, GMPSmartDLL.CMD_INVOICE, invoice);

        public static int prepare_SendGiderPusulasi(byte[] buffer, int max, ref ST_GIDER_PUSULASI data)
            => GMPSmartDLL.Record(buffer, max, GMPSmartDLL.CMD_GIDER_PUSULASI, data);

        /// <summary>
        /// Reads the command records back and applies them in order. The batch is all or nothing:
        /// when a command fails, a ticket it started is dropped and the failing code is returned.
        /// </summary>
        public static uint FP3_MultipleCommand(uint iface, ref ulong hTrx, ref ST_MULTIPLE_RETURN_CODE[] codes, ref ushort codeCount, byte[] buffer, ushort length, ref ST_TICKET ticket, int timeout)
        {
            lock (GMPSmartDLL.Sync)
            {
                var ret = GMPSmartDLL.Check(iface);
                if (ret != GMPSmartDLL.OK) return ret;
                var started = false;
                ushort index = 0;
                for (var i = 0; i < length && ret == GMPSmartDLL.OK;)
                {
                    uint tag = 0;
                    ushort len = 0;
                    i += GMPSmartDLL.gmpReadTLVtag(ref tag, buffer, i);
                    i += GMPSmartDLL.gmpReadTLVlen_HL(ref len, buffer, i);
                    var p = JToken.Parse(Encoding.UTF8.GetString(buffer, i, len));
                    i += len;
                    if (tag == GMPSmartDLL.CMD_START)
                    {
                        ret = GMPSmartDLL.FP3_Start(iface, ref hTrx, 0, null, 0, null, 0, null, 0, timeout);
                        started = ret == GMPSmartDLL.OK;
                    }
                    else
                        ret = Apply(GMPSmartDLL.Check(iface, hTrx), (byte)tag, p);
                    codes[index] = new ST_MULTIPLE_RETURN_CODE { indexOfSubCommand = (ushort)(index + 1), subCommand = tag, retcode = ret };
                    index++;
                }
                codeCount = index;
                if (ret != GMPSmartDLL.OK && started)
                {
                    GMPSmartDLL.Open = null;
                    hTrx = 0;
                }
                ticket = GMPSmartDLL.Snapshot(GMPSmartDLL.Open);
                return ret;
            }
        }

        static uint Apply(uint ret, byte command, JToken p)
        {
            if (ret != GMPSmartDLL.OK) return ret;
            var open = GMPSmartDLL.Open;
            switch (command)
            {
                case GMPSmartDLL.CMD_TICKET_HEADER:
                    open.Type = p["type"].ToObject<TTicketType>();
                    break;
                case GMPSmartDLL.CMD_ITEM_SALE:
                    var item = p.ToObject<ST_ITEM>();
                    if (item.deptIndex >= GMPSmartDLL.Departments.Length) return GMPSmartDLL.ERR_DEPARTMENT;
                    open.Lines.Add((long)item.amount * item.count / (long)Math.Pow(10, item.countPrecition));
                    break;
                case GMPSmartDLL.CMD_MINUS:
                case GMPSmartDLL.CMD_DEC:
                    var index = p["index"].Value<int>();
                    if (index != FOOTER && index >= open.Lines.Count) return GMPSmartDLL.ERR_INDEX;
                    var basis = index == FOOTER ? open.Total : open.Lines[index];
                    var discount = command == GMPSmartDLL.CMD_MINUS ? p["amount"].Value<long>() : basis * p["percentage"].Value<int>() / 100;
                    if (discount <= 0 || discount > basis) return GMPSmartDLL.ERR_DISCOUNT;
                    if (index == FOOTER) open.FooterDiscount += discount;
                    else open.Lines[index] -= discount;
                    break;
                case GMPSmartDLL.CMD_USER_MESSAGE:
                case GMPSmartDLL.CMD_USER_MESSAGE_EX:
                    open.Messages.AddRange(p.Select(m => m["message"].Value<string>()));
                    break;
            }
            return GMPSmartDLL.OK;
        }

        public static uint FP3_GetTicket(uint iface, ulong hTrx, ref ST_TICKET ticket, int timeout)
        {
            lock (GMPSmartDLL.Sync)
            {
                var ret = GMPSmartDLL.Check(iface, hTrx);
                if (ret == GMPSmartDLL.OK) ticket = GMPSmartDLL.Snapshot(GMPSmartDLL.Open);
                return ret;
            }
        }

        /// <summary>
        /// Takes one payment towards the open ticket. A card pays at most what is still due and
        /// gets its bank details; cash may pay more (the change).
        /// </summary>
        public static uint FP3_Payment(uint iface, ulong hTrx, ref ST_PAYMENT_REQUEST request, ref ST_TICKET ticket, int timeout)
        {
            lock (GMPSmartDLL.Sync)
            {
                var ret = GMPSmartDLL.Check(iface, hTrx);
                if (ret != GMPSmartDLL.OK) return ret;
                var open = GMPSmartDLL.Open;
                var payment = Pay(request);
                if (open.Paid >= open.Total)
                    ret = GMPSmartDLL.ERR_PAID;
                else if (payment.stBankPayment != null && request.payAmount > open.Total - open.Paid)
                    ret = GMPSmartDLL.ERR_BANKING;
                else
                    open.Payments.Add(payment);
                ticket = GMPSmartDLL.Snapshot(open);
                // A refused payment is reported in the slot it would have taken.
                if (ret != GMPSmartDLL.OK) ticket.stPayment = ticket.stPayment.Concat(new[] { payment }).ToArray();
                return ret;
            }
        }

        static ST_PAYMENT Pay(ST_PAYMENT_REQUEST request)
        {
            var payment = new ST_PAYMENT_RESPONSE { typeOfPayment = request.typeOfPayment, subtypeOfPayment = request.subtypeOfPayment, payAmount = request.payAmount };
            if (request.subtypeOfPayment == 0) return payment;
            var bank = GMPSmartDLL.Banks.FirstOrDefault(b => b.Bkm == request.bankBkmId);
            if (bank.Name == null) bank = GMPSmartDLL.Banks[0];
            var stan = ++GMPSmartDLL.Stan;
            payment.stBankPayment = new ST_BANK_PAYMENT_INFO
            {
                bankBkmId = bank.Bkm, bankName = bank.Name, batchNo = GMPSmartDLL.ZNo, stan = stan, numberOfInstallments = request.numberOfinstallments,
                rrn = $"{DateTime.Now:yyMMdd}{stan:D6}", authorizeCode = $"{stan * 7919 % 1000000:D6}", merchantId = $"M{bank.Bkm:D9}", terminalId = $"T{bank.Id:D7}"
            };
            return payment;
        }

        /// <summary>
        /// In this stub a reversal is just another payment through FP3_Payment and count is
        /// ignored, unlike the driver, which reverses an earlier payment.
        /// </summary>
        public static uint FP3_ReversePayment(uint iface, ulong hTrx, ref ST_PAYMENT_REQUEST request, int count, ref ST_TICKET ticket, int timeout)
            => FP3_Payment(iface, hTrx, ref request, ref ticket, timeout);

        public static uint FP3_FunctionBankingRefundExt(uint iface, ref ST_PAYMENT_REQUEST request, ref ST_PAYMENT_RESPONSE response, int timeout)
        {
            lock (GMPSmartDLL.Sync)
            {
                var ret = GMPSmartDLL.Check(iface);
                if (ret == GMPSmartDLL.OK) response = (ST_PAYMENT_RESPONSE)Pay(request);
                return ret;
            }
        }

        public static uint FP3_VoidPayment(uint iface, ulong hTrx, ushort index, ref ST_TICKET ticket, int timeout)
        {
            lock (GMPSmartDLL.Sync)
            {
                var ret = GMPSmartDLL.Check(iface, hTrx);
                if (ret != GMPSmartDLL.OK) return ret;
                if (index >= GMPSmartDLL.Open.Payments.Count) return GMPSmartDLL.ERR_INDEX;
                GMPSmartDLL.Open.Payments.RemoveAt(index);
                ticket = GMPSmartDLL.Snapshot(GMPSmartDLL.Open);
                return ret;
            }
        }

        public static uint FP3_VoidAll(uint iface, ulong hTrx, ref ST_TICKET ticket, int timeout)
        {
            lock (GMPSmartDLL.Sync)
            {
                var ret = GMPSmartDLL.Check(iface, hTrx);
                if (ret != GMPSmartDLL.OK) return ret;
                GMPSmartDLL.Open.Voided = true;
                ticket = GMPSmartDLL.Snapshot(GMPSmartDLL.Open);
                return ret;
            }
        }

        public static uint FP3_PrintUserMessage_Ex(uint iface, ulong hTrx, ref ST_USER_MESSAGE[] messages, ushort count, ref ST_TICKET ticket, int timeout)
        {
            lock (GMPSmartDLL.Sync)
            {
                var ret = GMPSmartDLL.Check(iface, hTrx);
                if (ret != GMPSmartDLL.OK) return ret;
                GMPSmartDLL.Open.Messages.AddRange(messages.Take(count).Select(m => m.message));
                ticket = GMPSmartDLL.Snapshot(GMPSmartDLL.Open);
                return ret;
            }
        }

        /// <summary>An account collection is one line of the collected total.</summary>
        public static uint Json_FP3_CariHesap(uint iface, ulong hTrx, uint total, ref ST_TICKET ticket, string name, string tckn, string vkn, string invoiceNo, string invoiceDate, int timeout)
        {
            lock (GMPSmartDLL.Sync)
            {
                var ret = GMPSmartDLL.Check(iface, hTrx);
                if (ret != GMPSmartDLL.OK) return ret;
                GMPSmartDLL.Open.Lines.Add(total);
                ticket = GMPSmartDLL.Snapshot(GMPSmartDLL.Open);
                return ret;
            }
        }

        /// <summary>
        /// Reports need no open ticket. A Z report closes the day: the Z number advances and
        /// receipt numbers start again. A receipt copy needs a receipt of the current Z.
        /// </summary>
        public static uint FP3_FunctionReports(uint iface, int function, ref ST_FUNCTION_PARAMETERS parameters, int timeout)
        {
            lock (GMPSmartDLL.Sync)
            {
                var ret = GMPSmartDLL.Check(iface);
                if (ret != GMPSmartDLL.OK) return ret;
                if (GMPSmartDLL.Open != null) return GMPSmartDLL.ERR_TICKET_OPEN;
                switch ((FunctionFlags)function)
                {
                    case FunctionFlags.GMP_EXT_DEVICE_FUNC_BIT_Z_RAPOR:
                        GMPSmartDLL.ZNo++;
                        GMPSmartDLL.LastFNo = 0;
                        break;
                    case FunctionFlags.GMP_EXT_DEVICE_FUNC_EKU_RAPOR_SON_KOPYA:
                        if (GMPSmartDLL.LastFNo == 0) return GMPSmartDLL.ERR_RECEIPT;
                        break;
                    case FunctionFlags.GMP_EXT_DEVICE_FUNC_EKU_RAPOR_SON_FIS_KOPYA:
                        if (parameters.start.ZNo != GMPSmartDLL.ZNo || parameters.start.FNo == 0 || parameters.start.FNo > GMPSmartDLL.LastFNo) return GMPSmartDLL.ERR_RECEIPT;
                        break;
                }
                return ret;
            }
        }
    }
}
