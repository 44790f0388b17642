/*
 * Drives a fiscal POS device through the GMPSmartDLL and Json_GMPSmartDLL calls: reading and
 * writing its tax and department tables, listing payment applications, pairing, pinging, running
 * reports, uploading a file, and issuing complete sales documents. Every device call passes
 * CurrentInterface, which StartPair selects, and most also pass the single stored transaction
 * handle, so pairing has to come first. CreateDocumentBulk validates a request and queues the
 * document-building commands as hex-encoded TLV records in sbBatch. ProcessBatchCommand sends that
 * queue in one multiple-command call; payments then go one at a time with retries and voiding, and
 * the print stages run before the close. Failing result codes are logged and passed to
 * HandleErrorCode, which opens a fresh transaction when the device reports that none is active.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GmpSampleSim;
using Telbetra.Pos.BaseLibrary;
using Telbetra.Pos.BaseLibrary.Models;
using System.Windows.Forms;
using Telbetra.Pos.BaseLibrary.Utils;
using Newtonsoft.Json;
using System.Text;
using System.IO;
using System.Threading;

namespace Telbetra.Pos.Ingenico
{
    /// <summary>
    /// Holds the connection state that the other members read and change: the interface picked by
    /// StartPair, the one active transaction handle, and the queue of batch commands. Public
    /// members are the entry points. Private members are building blocks that assume the interface
    /// is set and, for most print and void steps, that a transaction is open.
    /// </summary>
    public class IngenicoClient
    {
        /// <summary>
        /// Result codes the device calls are compared against. FP3_RET_SUCCESS is zero, and every
        /// method treats any other value as something to handle or report.
        /// </summary>
        const uint FP3_RET_SUCCESS = 0;
        const uint FP3_CLOSE_NEED_TO_GO_ONLINE = 1;
        const uint FP3_SUB_NEED_TO_GO_ONLINE = 32;
        const uint FP3_ERR_OUTOFINDEX = 2009;
        const uint FP3_WAIT_SEQUENCE = 2080;
        const uint FP3_BANKING_FAIL = 2085;
        const uint FP3_BANKING_CANCEL = 2086;
        const uint FP3_NO_ACTIVE_TRX_ON_TERMINAL = 2317;
        const uint FP3_MF_MESSAGE_FETCH = 61443;
        const uint FP3_ERR_FAILED = 61451;
        const uint FP3_BUSY = 61468;

        /// <summary>
        /// MULTIPLE_COMMAND_TAG is the tag on every queued batch record and one of the two tags
        /// ProcessBatchCommand sends. SUB_DOC_FOOTER is passed as the sub-document index for a
        /// discount on the whole document rather than on one item line.
        /// </summary>
        const int MULTIPLE_COMMAND_TAG = 0xFF8A89;
        const int SUB_DOC_FOOTER = 0xFFFF;

        HspLogger _logger;

        /// <summary>
        /// Set only by StartPair; until then it keeps its default value of 0. TsmSign goes to
        /// FP3_Start with a length of 0 while it is null.
        /// </summary>
        uint CurrentInterface;
        byte[] TsmSign;

        /// <summary>
        /// Zero means no transaction is held. It changes through AddTrxHandles, DeleteTrxHandles
        /// and, after a batch, the handle FP3_MultipleCommand hands back.
        /// </summary>
        ulong ActiveTransactionHandle = 0;

        public IngenicoClient(HspLogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Each entry is one command record (4-byte tag, 2-byte length, payload) written as
        /// uppercase hex. CreateDocumentBulk and PrepareMessage add entries, GetBatchCommand reads
        /// them in order, and ProcessBatchCommand clears the list whatever the outcome.
        /// </summary>
        List<string> sbBatch = new List<string>();

        /// <summary>
        /// Only one handle is kept, so storing a new one replaces the old, even when the device
        /// returned 0.
        /// </summary>
        void AddTrxHandles(ulong hTrx)
        {
            ActiveTransactionHandle = hTrx;
        }

        void DeleteTrxHandles()
        {
            ActiveTransactionHandle = 0;
        }

        ulong GetTransactionHandle()
        {
            return ActiveTransactionHandle;
        }

        /// <summary>
        /// Passes a null function name, so the logged text comes from the error code alone.
        /// </summary>
        void HandleErrorCode(uint errorCode)
        {
            HandleErrorCode(null, errorCode);
        }

        /// <summary>
        /// Logs the text UtilityTools.DisplayErrorMessage gives for the code, skipping the log when
        /// that text is empty, so a success code can pass through harmlessly. The
        /// no-active-transaction code also triggers recovery: a new transaction is started and its
        /// handle stored, so later calls that read GetTransactionHandle have something to work on.
        /// </summary>
        void HandleErrorCode(string function, uint errorCode)
        {
            ulong activeTransaction = 0;
            var message = UtilityTools.DisplayErrorMessage(function, errorCode);
            if (!string.IsNullOrEmpty(message))
            {
                _logger.LogError(message);
            }
            if (errorCode == FP3_NO_ACTIVE_TRX_ON_TERMINAL)
            {
                // Uses the same 24-byte unique id (every byte 255) and optional TsmSign as Ping.
                // The handle is stored even if this start fails, and the start result is then
                // logged as an error message.
                var startErrorCode = GMPSmartDLL.FP3_Start(CurrentInterface, ref activeTransaction, 0, new byte[] { 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255 }, 24, TsmSign, (TsmSign == null) ? 0 : TsmSign.Length, null, 0, 10000);
                _logger.LogInfo("FP3_Start", startErrorCode);
                AddTrxHandles(activeTransaction);
                _logger.LogError(UtilityTools.DisplayErrorMessage("FP3_Start", startErrorCode));
            }
        }

        /// <summary>
        /// Reads the device's 8 tax slots, possibly over several calls, and returns them indexed by
        /// position 0 to 7. Any failed read returns null, which GetDepartments and SetDepartments
        /// treat as "cannot continue".
        /// </summary>
        public OkcTaxList GetTaxes()
        {
            var taxList = new OkcTaxList();
            taxList.Items = new List<OkcTaxItem>();
            uint ret = 0;
            byte startIdx = 0;
            int readCnt = 0;
            int taxInternalIndex = 0;
            var taxRate = new ST_TAX_RATE[8];
            do
            {
                // Each call asks only for the slots still unread, 8 - startIdx, and the device
                // fills taxRate from startIdx onward. For example, if the first call returns 5,
                // the next asks for 3 starting at index 5.
                ret = Json_GMPSmartDLL.FP3_GetTaxRates_Ex(CurrentInterface, startIdx, ref taxInternalIndex, ref readCnt, ref taxRate, 8 - startIdx);
                _logger.LogInfo("FP3_GetTaxRates_Ex", ret);
                if (ret != FP3_RET_SUCCESS)
                    return null;
                // The loop ends once the total read reaches exactly 8.
                startIdx += (byte)readCnt;
            }
            while (8 - startIdx != 0);
            int idx = 0;
            foreach (ST_TAX_RATE item in taxRate)
            {
                // The device value is divided by 100 before the decimal cast, so a stored 1800
                // becomes a rate of 18. Index is the array position, and department tax indices
                // are matched against it.
                taxList.Items.Add(new OkcTaxItem() { Index = idx, Rate = (decimal)(item.taxRate / 100) });
                idx += 1;
            }
            return taxList;
        }

        /// <summary>
        /// Reads the tax table first so each of the 12 department slots can carry its rate. It then
        /// reads the departments in chunks, the same way GetTaxes does. Either read failing returns
        /// null.
        /// </summary>
        public OkcDepartmantList GetDepartments()
        {
            var depList = new OkcDepartmantList();
            depList.Items = new List<OkcDepartmantItem>();
            uint ret = 0;
            byte startIdx = 0;
            int readCnt = 0;
            int returnResponse = 0;
            // Every slot is created up front so the by-ref array holds objects and not nulls when
            // the device fills it.
            var depts = new ST_DEPARTMENT[12];
            for (int i = 0; i < depts.Length; i++)
            {
                depts[i] = new ST_DEPARTMENT();
            }
            var taxList = GetTaxes();
            if (taxList == null)
                return null;
            do
            {
                ret = Json_GMPSmartDLL.FP3_GetDepartments_Ex(CurrentInterface, startIdx, ref returnResponse, ref readCnt, ref depts, 12 - startIdx);
                _logger.LogInfo("FP3_GetDepartments_Ex", ret);
                if (ret != FP3_RET_SUCCESS)
                    return null;
                startIdx += (byte)readCnt;
            }
            while (12 - startIdx != 0);
            int index = 0;
            foreach (ST_DEPARTMENT item in depts)
            {
                // u8TaxIndex refers to a tax slot position, which GetTaxes stored as Index, so
                // this lookup turns the device's index into a rate.
                var tax = taxList.Items.FirstOrDefault(x => x.Index == item.u8TaxIndex);
                depList.Items.Add(new OkcDepartmantItem()
                {
                    Index = index,
                    Name = depts[index].szDeptName,
                    TaxIndex = item.u8TaxIndex,
                    TaxRate = tax.Rate,
                    YemekCeki = depts[index].bLuchVoucher != 0
                });
                index += 1;
            }
            return depList;
        }

        /// <summary>
        /// Writes up to 12 departments. Each tax index is found by an exact rate match against the
        /// device's current tax table. Slots beyond the list are sent empty, which overwrites any
        /// existing departments there. A failed tax read, or a rate the table lacks, writes nothing
        /// and returns false, and so does a write the device refuses.
        /// </summary>
        public bool SetDepartments(OkcDepartmantList departmentList)
        {
            var taxList = GetTaxes();
            if (taxList == null || departmentList.Items.Any(d => !taxList.Items.Any(x => x.Rate == d.TaxRate)))
                return false;
            List<ST_DEPARTMENT> newDepts = new List<ST_DEPARTMENT>();

            foreach (var department in departmentList.Items)
            {
                // The rate must equal a device rate exactly, so 18 does not match 18.5.
                var tax = taxList.Items.FirstOrDefault(x => x.Rate == department.TaxRate);
                // Every department is written with TL currency, no unit type, a price of 0 and a
                // limit of 999999. Only the name, lunch-voucher flag and tax index come from the
                // request.
                newDepts.Add(new ST_DEPARTMENT()
                {
                    bLuchVoucher = (byte)(department.YemekCeki ? 1 : 0),
                    iCurrencyType = ECurrency.CURRENCY_TL,
                    iUnitType = EItemUnitTypes.ITEM_NONE,
                    u64Limit = 999999,
                    u64Price = 0,
                    u8TaxIndex = (byte)tax.Index,
                    szDeptName = department.Name
                });
            }

            // FP3_SetDepartments is always sent 12 slots. Items past the twelfth in the request
            // are not copied into the array and so are not written.
            ST_DEPARTMENT[] depts = new ST_DEPARTMENT[12];
            for (int i = 0; i < depts.Length; i++)
            {
                if (i < newDepts.Count)
                {
                    depts[i] = newDepts[i];
                }
                else
                {
                    depts[i] = new ST_DEPARTMENT();

                }
            }

            // The result goes to HandleErrorCode and the log, and decides the return value.
            var ret = Json_GMPSmartDLL.FP3_SetDepartments(CurrentInterface, ref depts, 12, departmentList.Password);
            _logger.LogInfo("FP3_SetDepartments", ret);
            HandleErrorCode(ret);
            return ret == FP3_RET_SUCCESS;
        }

        /// <summary>
        /// Asks the device for up to 24 payment applications and maps the first numRespAppl of them
        /// to BankItem, name bytes decoded through GMP_Tools. The result code is only logged, so
        /// the list length follows whatever count the device wrote; it is empty if the count stays
        /// 0.
        /// </summary>
        public BankList GetBankList()
        {
            var bankList = new BankList();
            bankList.Items = new List<BankItem>();
            byte numApp = 0x00,
                numRespAppl = 0x00;
            ST_PAYMENT_APPLICATION_INFO[] applicationResponse = new ST_PAYMENT_APPLICATION_INFO[24];
            var ret = Json_GMPSmartDLL.FP3_GetPaymentApplicationInfo(CurrentInterface, ref numApp, ref numRespAppl, ref applicationResponse, 24);
            _logger.LogInfo("FP3_GetPaymentApplicationInfo", ret);
            for (int i = 0; i < numRespAppl; i++)
            {
                bankList.Items.Add(new BankItem() { IngenicoAppId = applicationResponse[i].u16AppId, BankaId = applicationResponse[i].u16BKMId, Name = GMP_Tools.GetStringFromBytes(applicationResponse[i].name) });
            }
            return bankList;
        }

        /// <summary>
        /// Same mapping as GetBankList, but over the value-added-service applications. numReqAppl
        /// goes in by reference starting at 24, and the result code is logged but not checked.
        /// </summary>
        public BankList GetYemekList()
        {
            var bankList = new BankList();
            bankList.Items = new List<BankItem>();

            ST_PAYMENT_APPLICATION_INFO[] applicationResponse = new ST_PAYMENT_APPLICATION_INFO[24];

            byte numReqAppl = 24, numRespAppl = 0x00;

            uint ret = Json_GMPSmartDLL.FP3_GetVasApplicationInfo(CurrentInterface, ref numReqAppl, ref numRespAppl, ref applicationResponse, 8);
            _logger.LogInfo("FP3_GetVasApplicationInfo", ret);

            for (int i = 0; i < numRespAppl; i++)
            {
                bankList.Items.Add(new BankItem() { IngenicoAppId = applicationResponse[i].u16AppId, BankaId = applicationResponse[i].u16BKMId, Name = GMP_Tools.GetStringFromBytes(applicationResponse[i].name) });
            }
            return bankList;
        }

        /// <summary>
        /// Pairing sequence: pick an interface, echo it, send the pairing-init record, then open
        /// and close a transaction so no document is left pending. It returns false only when the
        /// echo or pairing-init fails. After that it returns true even if the close fails.
        /// </summary>
        public bool StartPair()
        {
            _logger.LogInfo("START PAIRING");
            var handles = new uint[20];
            // The list call returns how many interface handles it wrote into the 20-slot array.
            var handleCount = GMPSmartDLL.FP3_GetInterfaceHandleList(handles, (uint)handles.Length);

            // The loop exits after its first pass, so only handles[0] is ever used. With zero
            // interfaces CurrentInterface keeps its old value.
            for (uint j = 0; j < handleCount; j++)
            {
                var idBytes = new byte[64];
                var ret = GMPSmartDLL.FP3_GetInterfaceID(handles[j], idBytes, (uint)idBytes.Length);
                CurrentInterface = handles[j];
                break;
            }
            _logger.LogInfo("INTERFACE", CurrentInterface);
            
            var echoData = new ST_ECHO();
            // The echo confirms the chosen interface answers before pairing is attempted. A
            // failure is logged through HandleErrorCode and ends pairing.
            var err = Json_GMPSmartDLL.FP3_Echo(CurrentInterface, ref echoData, 10000);
            _logger.LogInfo("FP3_Echo", err);
            if (err != FP3_RET_SUCCESS)
            {
                HandleErrorCode(err);
                return false;
            }

            // Fixed identification strings are sent with the local clock formatted as ddMMyy and
            // HHmmss, six digits each, day and hour first.
            var gmpPair = new ST_GMP_PAIR
            {
                szExternalDeviceBrand = "WORLDLINE",
                szExternalDeviceModel = "IWE280",
                szExternalDeviceSerialNumber = "12344567",
                szEcrSerialNumber = "JHWE20000079",
                szProcOrderNumber = "000001",
                szProcDate = DateTime.Now.ToString("ddMMyy"),
                szProcTime = DateTime.Now.ToString("HHmmss")
            };

            var responsePair = new ST_GMP_PAIR_RESP();
            err = Json_GMPSmartDLL.FP3_StartPairingInit(CurrentInterface, ref gmpPair, ref responsePair, 10000);
            _logger.LogInfo("FP3_StartPairingInit", err);
            if (err != FP3_RET_SUCCESS)
            {
                HandleErrorCode(err);
                return false;
            }
            var uniqueId = new byte[] { 255, 255, 255, 255, 255, 255, 255, 255, 255,
                255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255 };
            ulong activeTransaction = 0;
            // Unlike Ping, this start sends no TsmSign.
            err = GMPSmartDLL.FP3_Start(CurrentInterface, ref activeTransaction, 0, uniqueId, uniqueId.Length, null, 0, null, 0, 10000);
            _logger.LogInfo("FP3_Start", err);
            // The handle is stored whatever the start result, because the following steps may need
            // to void or close it.
            AddTrxHandles(activeTransaction);
            // The wait-sequence code leads to VoidAll(null), which reads the open ticket, voids
            // its payments and the document, closes it, and clears the handle when that close
            // succeeds.
            if (err == FP3_WAIT_SEQUENCE)
            {
                VoidAll(null);
            }

            // Resetting err means HandleErrorCode at the end sees 0 unless a close was actually
            // attempted below.
            err = 0;
            var trxHandle = GetTransactionHandle();
            if (trxHandle != 0)
            {
                // A close runs only if a handle is still held, for example when no void happened.
                // A successful close clears it.
                err = GMPSmartDLL.FP3_Close(CurrentInterface, trxHandle, 10000);
                _logger.LogInfo("FP3_Close", err);
                if (err == FP3_RET_SUCCESS)
                {
                    DeleteTrxHandles();
                }
            }

            HandleErrorCode("START PAIR", err);
            return true;
        }

        /// <summary>
        /// Checks the device by opening a transaction and closing it again. A successful start, or
        /// a wait-sequence start that VoidAll clears first, returns true only if the close that
        /// follows succeeds or nothing was left to close. Any other start code is handled and
        /// returns false.
        /// </summary>
        public bool Ping()
        {
            ulong activeTransaction = 0;
            var err = GMPSmartDLL.FP3_Start(CurrentInterface, ref activeTransaction, 0, new byte[] { 255, 255, 255, 255, 255, 255, 255, 255, 255,
                255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255 }, 24, TsmSign, (TsmSign == null) ? 0 : TsmSign.Length, null, 0, 10000);
            // The handle is stored before the switch so the VoidAll and close paths below can use
            // it.
            _logger.LogInfo("FP3_Start (Ping)", err);
            AddTrxHandles(activeTransaction);

            switch (err)
            {
                case FP3_RET_SUCCESS:
                case FP3_WAIT_SEQUENCE:

                    if (err == FP3_WAIT_SEQUENCE)
                    {
                        VoidAll(null);
                    }

                    err = 0;
                    var trxHandle = GetTransactionHandle();
                    if (trxHandle != 0)
                    {
                        err = GMPSmartDLL.FP3_Close(CurrentInterface, trxHandle, 10000);
                        _logger.LogInfo("FP3_Close", err);
                        if (err == FP3_RET_SUCCESS)
                        {
                            DeleteTrxHandles();
                        }
                        else
                        {
                            return false;
                        }
                    }

                    // Reached with err equal to 0 or a successful close code, so this call mainly
                    // logs.
                    HandleErrorCode("START PAIR", err);
                    return true;
                default:
                    HandleErrorCode(err);
                    return false;
            }
        }

        /// <summary>
        /// Closes the stored transaction. The need-to-go-online result is answered by voiding
        /// everything, and that result is returned. This method leaves the stored handle as it is,
        /// even after a successful close.
        /// </summary>
        private bool Close()
        {
            var err = GMPSmartDLL.FP3_Close(CurrentInterface, GetTransactionHandle(), 10000);
            _logger.LogInfo("FP3_Close", err);
            if (err == FP3_CLOSE_NEED_TO_GO_ONLINE)
                return VoidAll(null);

            return err == FP3_RET_SUCCESS;
        }

        /// <summary>
        /// Batch variant of Close: on need-to-go-online the transaction is voided but false is
        /// returned, so ProcessBatchCommand marks the document failed.
        /// </summary>
        private bool CloseForBatch()
        {
            var err = GMPSmartDLL.FP3_Close(CurrentInterface, GetTransactionHandle(), 10000);
            _logger.LogInfo("FP3_Close", err);
            if (err == FP3_CLOSE_NEED_TO_GO_ONLINE)
            {
                VoidAll(null);
                return false;
            }

            return err == FP3_RET_SUCCESS;
        }

        /// <summary>
        /// Cancels the open document. With a null list it first reads the ticket to find the
        /// payments to cancel; with a list, as CreateDocumentBulk passes after a failed payment, it
        /// uses those entries. Payments are voided one by one, then the whole document is voided
        /// and closed, and the handle is cleared. Any failure in option flags, ticket read,
        /// void-all or close returns false, and the handle is then left unchanged.
        /// </summary>
        public bool VoidAll(List<OkcPaymentResponse> paymentList)
        {
            uint ret = 0;
            var responseData = new ST_TICKET();
            if (paymentList == null)
            {
                ulong TransactionFlags = 0;
                int subCommand = 0;
                int mask = 7;
                // Mask 7 with sub-command 0 is the same option-flags request GetLastTicket and the
                // batch's prepare_OptionFlags send before a ticket is read.
                ret = GMPSmartDLL.FP3_OptionFlags(CurrentInterface, GetTransactionHandle(), ref TransactionFlags, (uint)mask, (uint)subCommand, 10000);
                _logger.LogInfo("FP3_OptionFlags", ret);
                if (ret != FP3_RET_SUCCESS)
                {
                    HandleErrorCode("FP3_OptionFlags", ret);
                    return false;
                }

                ret = Json_GMPSmartDLL.FP3_GetTicket(CurrentInterface, GetTransactionHandle(), ref responseData, 10000);
                _logger.LogInfo("FP3_GetTicket", ret);
                if (ret != FP3_RET_SUCCESS)
                {
                    HandleErrorCode("FP3_GetTicket", ret);
                    return false;
                }

                // Only non-null payment slots of the ticket become entries, so the list count
                // equals the number of recorded payments.
                paymentList = new List<OkcPaymentResponse>();
                foreach (var item in responseData.stPayment)
                {
                    if (item != null)
                    {
                        var payment = UtilityTools.ToOkcPaymentResponse(item);
                        paymentList.Add(payment);
                    }
                }
            }

            if (paymentList != null)
            {
                // Payments are voided from the last index down to 0. With 3 payments the calls use
                // indexes 2, 1, then 0. Only the out-of-index result is reported (by message box),
                // and the loop goes on whatever the result.
                var voidedIndex = paymentList.Count;
                foreach (var payment in paymentList)
                {
                    ret = Json_GMPSmartDLL.FP3_VoidPayment(CurrentInterface, GetTransactionHandle(), (ushort)(voidedIndex - 1), ref responseData, 100000);
                    _logger.LogInfo("FP3_VoidPayment", ret);
                    if (ret == FP3_ERR_OUTOFINDEX)
                        MessageBox.Show("Out of Payment Index range...");

                    voidedIndex--;
                }
            }

            ret = Json_GMPSmartDLL.FP3_VoidAll(CurrentInterface, GetTransactionHandle(), ref responseData, 100000);
            _logger.LogInfo("FP3_VoidAll", ret);
            if (ret != FP3_RET_SUCCESS)
            {
                HandleErrorCode("FP3_VoidAll", ret);
                return false;
            }
            ret = GMPSmartDLL.FP3_Close(CurrentInterface, GetTransactionHandle(), 10000);
            _logger.LogInfo("FP3_Close", ret);
            if (ret != FP3_RET_SUCCESS)
            {
                HandleErrorCode("FP3_Close", ret);
                return false;
            }

            DeleteTrxHandles();
            // ret is the successful close code here, so this call mainly logs.
            HandleErrorCode("FP3_VoidAll", ret);
            return true;
        }

        /// <summary>
        /// Sends one payment and maps the device reply. docType picks the sale, refund or
        /// expense-slip path. isIptal picks the cancel variant for card payments. paymentIndex
        /// selects this payment's slot in the returned ticket.
        /// </summary>
        OkcPaymentResponse ProcessPayment(PaymentItem paymentInfo, int paymentIndex, OkcDocumentTypes docType, bool isIptal)
        {
            var paymentResponse = new OkcPaymentResponse();

            var requestPayment = new ST_PAYMENT_REQUEST();

            // Refund and expense-slip documents set the 0x10000000 bit in transactionFlag and use
            // a separate set of payment-type codes. They also carry the original transaction's
            // data so the device can match the reversed payment.
            if (docType == OkcDocumentTypes.GIDERPUSULASI || docType == OkcDocumentTypes.IADE_FISI)
            {
                requestPayment.transactionFlag |= 0x10000000;
                if (paymentInfo.Type == PaymentTypes.CASH)
                    requestPayment.typeOfPayment = 0x100000;
                else if (paymentInfo.Type == PaymentTypes.CREDIT)
                {
                    if (docType == OkcDocumentTypes.GIDERPUSULASI)
                    {
                        // For expense slips the cancel flag picks between two card type codes;
                        // both use sub-type 7.
                        if (isIptal)
                            requestPayment.typeOfPayment = 0x200000;
                        else
                            requestPayment.typeOfPayment = 0x400000;
                        requestPayment.subtypeOfPayment = 7;
                    }
                    else
                    {
                        // For refunds the cancel flag picks between two different card type codes,
                        // again with sub-type 7.
                        if (isIptal)
                            requestPayment.typeOfPayment = 0x1C;
                        else
                            requestPayment.typeOfPayment = 0x11;
                        requestPayment.subtypeOfPayment = 7;
                    }
                }
                else if (paymentInfo.Type == PaymentTypes.YEMEKCEKI)
                    requestPayment.typeOfPayment = 0x800000;
                else if (paymentInfo.Type == PaymentTypes.HAVALE)
                    requestPayment.typeOfPayment = 0x8000000;
                else if (paymentInfo.Type == PaymentTypes.CEK)
                    requestPayment.typeOfPayment = 0x40000000;
                requestPayment.OrgTransData = new _ST_PAYMENT_REQUEST_ORGINAL_DATA();
                // The same RRN text fills both the rrn and the reference-code fields.
                // Encoding.Default is the platform's default code page, so the bytes follow that
                // encoding.
                if (!JsonStringExtender.IsEmpty(paymentInfo.Rrn))
                {
                    requestPayment.OrgTransData.rrn = Encoding.Default.GetBytes(paymentInfo.Rrn);
                    requestPayment.OrgTransData.referenceCodeOfTransaction = Encoding.Default.GetBytes(paymentInfo.Rrn);
                }
                if (!JsonStringExtender.IsEmpty(paymentInfo.AuthorizationCode))
                {
                    requestPayment.OrgTransData.AuthorizationCode =
                        Encoding.Default.GetBytes(paymentInfo.AuthorizationCode);
                }
                if (paymentInfo.DateOfPayment != null)
                {
                    // The original payment time is formatted as ten digits, yyMMddHHmm, and packed
                    // into the 5-byte TransactionDate, two digits per byte.
                    UtilityTools.ConvertStringToHexArray(paymentInfo.DateOfPayment.Value.ToString("yyMMddHHmm"), ref requestPayment.OrgTransData.TransactionDate, 5);
                }
                // Only instalment counts above 1 are copied, together with transaction type 2. A
                // single payment leaves both fields at their defaults.
                if (paymentInfo.Installment > 1)
                {
                    requestPayment.OrgTransData.NumberOfinstallments = (ushort)paymentInfo.Installment;
                    requestPayment.OrgTransData.TransactionType = 2;
                }
                if (!JsonStringExtender.IsEmpty(paymentInfo.MerchantId))
                {
                    requestPayment.OrgTransData.MerchantId = Encoding.Default.GetBytes(paymentInfo.MerchantId);
                }
                if (!JsonStringExtender.IsEmpty(paymentInfo.TerminalId))
                {
                    // terminalId sits on the request itself, not on OrgTransData. Batch and stan
                    // numbers are copied only when positive.
                    requestPayment.terminalId = Encoding.Default.GetBytes(paymentInfo.TerminalId);
                }
                if (paymentInfo.Batch > 0)
                    requestPayment.batchNo = (uint)paymentInfo.Batch;
                if (paymentInfo.Stan > 0)
                    requestPayment.stanNo = (uint)paymentInfo.Stan;
            }
            else
            {
                // Sale path: each payment kind maps to its own type code. Card payments also set
                // the sub-type, 2 with the instalment count when Installment is above 1, otherwise
                // 1 with a count of 0.
                if (paymentInfo.Type == PaymentTypes.CASH)
                    requestPayment.typeOfPayment = 0x1;
                else if (paymentInfo.Type == PaymentTypes.CREDIT)
                {
                    requestPayment.typeOfPayment = 0x4;
                    if (paymentInfo.Installment > 1)
                    {
                        requestPayment.subtypeOfPayment = 2;
                        requestPayment.numberOfinstallments = (ushort)paymentInfo.Installment;
                    }
                    else
                    {
                        requestPayment.subtypeOfPayment = 1;
                        requestPayment.numberOfinstallments = 0;
                    }
                }
                else if (paymentInfo.Type == PaymentTypes.YEMEKCEKI)
                    requestPayment.typeOfPayment = 0x8;
                else if (paymentInfo.Type == PaymentTypes.HAVALE)
                    requestPayment.typeOfPayment = 0x2000;
                else if (paymentInfo.Type == PaymentTypes.CEK)
                    requestPayment.typeOfPayment = 0x800;
            }
            // Amounts go to the device in hundredths, cut off and not rounded: 12.345 becomes
            // 1234.5, and the cast to uint gives 1234.
            requestPayment.payAmount = (uint)(paymentInfo.Amount * 100);
            requestPayment.payAmountBonus = 0;
            requestPayment.LoyaltyServiceId = 0;
            requestPayment.payAmountCurrencyCode = (uint)ECurrency.CURRENCY_TL;
            // A bank id is sent only when positive; otherwise the field keeps its default. QRCode
            // widens the allowed card inputs to include QR.
            if (paymentInfo.BankaId > 0)
                requestPayment.bankBkmId = (ushort)paymentInfo.BankaId;
            if (paymentInfo.QRCode)
                requestPayment.AllowedInput = (byte)E_AllowedInput.GMP_EXT_DEVICE_P_SWIPE_INSERT_QR_TAP_RETRY;


            var response = new ST_TICKET();
            try
            {
                uint result = 0;
                // Refunds use a standalone banking refund that takes no transaction handle and is
                // mapped straight from its own response struct, so paymentIndex plays no part
                // here.
                if (docType == OkcDocumentTypes.IADE_FISI)
                {
                    var responsePayment = new ST_PAYMENT_RESPONSE();
                    result = Json_GMPSmartDLL.FP3_FunctionBankingRefundExt(CurrentInterface, ref requestPayment, ref responsePayment, 120000);
                    _logger.LogInfo("FP3_FunctionBankingRefundExt", result);
                    paymentResponse = UtilityTools.ToOkcPaymentResponse(responsePayment);
                }
                else if (docType == OkcDocumentTypes.GIDERPUSULASI)
                {
                    // Expense slips reverse a payment on the open transaction. The device returns
                    // the whole ticket, and paymentIndex picks this payment's slot. A null slot
                    // leaves the fresh, unmapped response in place.
                    result = Json_GMPSmartDLL.FP3_ReversePayment(CurrentInterface, GetTransactionHandle(),
                        ref requestPayment, 1, ref response, 90000);
                    _logger.LogInfo("FP3_Payment", result);
                    var responsePayment = response.stPayment[paymentIndex];
                    if (responsePayment != null)
                    {
                        paymentResponse = UtilityTools.ToOkcPaymentResponse(responsePayment);
                    }
                }
                else
                {
                    // Normal sales add the payment to the open transaction. paymentIndex must
                    // equal the count of payments already recorded on this ticket, which
                    // CreateDocumentBulk keeps in count.
                    result = Json_GMPSmartDLL.FP3_Payment(CurrentInterface, GetTransactionHandle(), ref requestPayment, ref response, 90000);
                    _logger.LogInfo("FP3_Payment", result);
                    var responsePayment = response.stPayment[paymentIndex];
                    if (responsePayment != null)
                    {
                        paymentResponse = UtilityTools.ToOkcPaymentResponse(responsePayment);
                    }
                }
                // Success depends only on the call's result code. On failure, a device error text
                // already mapped into Error is kept, and a generic text is set only when it is
                // empty. Banking fail or cancel is also logged as an error.
                if (result == FP3_RET_SUCCESS)
                {
                    paymentResponse.Success = true;
                }
                else
                {
                    if (result == FP3_BANKING_FAIL || result == FP3_BANKING_CANCEL)
                    {
                        _logger.LogError("Payment not successful");
                        paymentResponse.Success = false;
                        if (JsonStringExtender.IsEmpty(paymentResponse.Error))
                            paymentResponse.Error = ("Payment not successful");
                    }
                    else
                    {
                        paymentResponse.Success = false;
                        if (JsonStringExtender.IsEmpty(paymentResponse.Error))
                        {
                            paymentResponse.Error = ("Payment error");
                        }
                    }
                }

                // Every result goes through HandleErrorCode, so a no-active-transaction code also
                // starts a new transaction here.
                HandleErrorCode(result);
            }
            catch (Exception ex)
            {
                // An exception from the device calls or the mapping puts its message in Error and
                // shows it in a message box. It is not rethrown, so the caller sees a normal
                // response.
                paymentResponse.Error = ex.Message;
                MessageBox.Show(ex.Message);
            }

            // Copying the request's id lets the caller tie each response back to the payment that
            // produced it.
            paymentResponse.DocumentPaymentId = paymentInfo.DocumentPaymentId;
            return paymentResponse;
        }

        /// <summary>
        /// Writes each byte as two uppercase hex digits in array order, so {0x0A, 0xFF} gives
        /// "0AFF". Only the first bufferLen bytes are used.
        /// </summary>
        string ByteArrayToString(byte[] buffer, int bufferLen)
        {
            string strRet = "";
            for (int i = 0; i < bufferLen; i++)
            {
                strRet += buffer[i].ToString("X2");
            }

            return strRet;
        }

        /// <summary>
        /// Parses hex pairs and stores them in reverse order: "0102" gives {0x02, 0x01}. An odd
        /// trailing character is ignored because the length is s.Length / 2. Out_byteArr must hold
        /// at least that many bytes.
        /// </summary>
        void StringToByteArray(string s, byte[] Out_byteArr, ref int Out_byteArrLen)
        {
            byte[] arrByte = new byte[s.Length / 2];
            for (int ix = 0; ix < arrByte.Length; ix++)
            {
                string val = s.Substring(ix * 2, 2);

                arrByte[arrByte.Length - 1 - ix] = Convert.ToByte(val, 16);
            }

            Out_byteArrLen = arrByte.Length;
            Array.Copy(arrByte, 0, Out_byteArr, 0, arrByte.Length);
        }

        /// <summary>
        /// Same parsing as StringToByteArray but keeps the order: "0102" gives {0x01, 0x02}.
        /// GetBatchCommand uses it to recover the payload in its original order.
        /// </summary>
        public static void StringToByteArray_Rev(string s, byte[] Out_byteArr, ref int Out_byteArrLen)
        {
            byte[] arrByte = new byte[s.Length / 2];
            for (int ix = 0; ix < arrByte.Length; ix++)
            {
                string val = s.Substring(ix * 2, 2);

                arrByte[ix] = Convert.ToByte(val, 16);
            }

            Out_byteArrLen = arrByte.Length;
            Array.Copy(arrByte, 0, Out_byteArr, 0, arrByte.Length);
        }

        void ClearCommandBatch()
        {
            sbBatch.Clear();
        }

        /// <summary>
        /// Builds one record as 4 tag bytes, 2 length bytes, then the payload, and queues it as
        /// hex. Both numbers are stored low byte first because StringToByteArray reverses the
        /// pairs. MULTIPLE_COMMAND_TAG becomes "FF8A89" and then bytes 89 8A FF 00. A length of 300
        /// becomes "12C", is padded to "012C", and then becomes bytes 2C 01.
        /// </summary>
        void AddIntoCommandBatch(int commandType, byte[] buffer, int bufferLen)
        {
            byte[] TLVbuffer = new byte[bufferLen + 6];
            byte[] byteTag = new byte[4];

            int out_byteArrayLength = 0;

            StringToByteArray(commandType.ToString("X2"), byteTag, ref out_byteArrayLength);
            Buffer.BlockCopy(byteTag, 0, TLVbuffer, 0, 4);

            byte[] byteLen = new byte[2];
            int out_byteArrayLength1 = 0;
            string tmpLen = bufferLen.ToString("X2");
            // The padding keeps the digit count even so no digit is lost by the pair parser. A
            // value of 1 becomes "01" and so stays one byte.
            if ((tmpLen.Length % 2) == 1)
                tmpLen = "0" + tmpLen;
            StringToByteArray(tmpLen, byteLen, ref out_byteArrayLength1);
            Buffer.BlockCopy(byteLen, 0, TLVbuffer, 4, 2);

            Buffer.BlockCopy(buffer, 0, TLVbuffer, 6, bufferLen);

            // Storing hex rather than bytes lets GetBatchCommand re-parse each record with the
            // same helpers.
            sbBatch.Add(ByteArrayToString(TLVbuffer, bufferLen + 6));
        }

        /// <summary>
        /// Turns the queued records into TLV blocks in sendBuffer and returns the bytes written.
        /// Records in a row with the same tag have their payloads joined into myDoc. When the tag
        /// changes, and once at the end, gmpSetTLV_HLEx wraps what was gathered under the previous
        /// tag. Since every record here uses MULTIPLE_COMMAND_TAG, the whole queue becomes one
        /// block.
        /// </summary>
        int GetBatchCommand(byte[] sendBuffer)
        {
            uint tagPrev = 0;

            int sendBufferLen = 0;
            byte[] myDoc = new byte[1024 * 16];
            ushort myDocLen = 0;
            foreach (var command in sbBatch)
            {
                int command_byteArrayLength = 0;
                byte[] command_byteArray = new byte[1024];
                ushort commandLen = 0;

                // Parsing reversed flips the entire record, so the tag's 4 bytes end up last and
                // in high-first order. Record 89 8A FF 00 2C 01 … read back gives tag "00FF8A89",
                // which is 0xFF8A89.
                StringToByteArray(command, command_byteArray, ref command_byteArrayLength);
                if (command_byteArrayLength != 0)
                {
                    uint tag;
                    string tagHex = "";

                    for (int ix = command_byteArrayLength - 4; ix < command_byteArrayLength; ix++)
                    {
                        tagHex += command_byteArray[ix].ToString("X2");
                    }

                    tag = UInt32.Parse(tagHex,
                        System.Globalization.NumberStyles.HexNumber);
                    tagHex = "";

                    // The two bytes before the tag are the length, now high byte first: 01 2C
                    // reads as 0x012C, which is 300.
                    for (int ix = command_byteArrayLength - 6; ix < command_byteArrayLength - 4; ix++)
                    {
                        tagHex += command_byteArray[ix].ToString("X2");
                    }

                    commandLen = UInt16.Parse(tagHex,
                        System.Globalization.NumberStyles.HexNumber);
                    // The first record sets the tag being gathered, so the comparison below starts
                    // a new block only on a real tag change.
                    if (tagPrev == 0)
                        tagPrev = tag;

                    if (tagPrev != tag)
                    {
                        sendBufferLen += GMPSmartDLL.gmpSetTLV_HLEx(sendBuffer, sendBufferLen, sendBuffer.Length - sendBufferLen, tagPrev, myDoc, myDocLen);
                        myDocLen = 0;
                        tagPrev = tag;
                    }

                    // The record is parsed again in its original order so the payload can be
                    // copied from offset 6, right after the tag and length.
                    StringToByteArray_Rev(command, command_byteArray, ref command_byteArrayLength);
                    Buffer.BlockCopy(command_byteArray, 6, myDoc, myDocLen, commandLen);
                    myDocLen += commandLen;
                }
            }

            if (myDocLen != 0)
            {
                sendBufferLen += GMPSmartDLL.gmpSetTLV_HLEx(sendBuffer, sendBufferLen, sendBuffer.Length - sendBufferLen, tagPrev, myDoc, myDocLen);
                myDocLen = 0;
            }

            return sendBufferLen;
        }

        /// <summary>
        /// Sends the queued batch and maps the resulting ticket into a DocumentResponse. It returns
        /// null on an empty queue or a failed send, and the queue is cleared on every path. Success
        /// is set to false when a sub-command needed the device online and the close-and-void that
        /// followed did not succeed.
        /// </summary>
        DocumentResponse ProcessBatchCommand()
        {
            var batchResponse = new DocumentResponse();
            batchResponse.Success = true;
            uint retCode = 0;

            byte[] myDoc = new byte[1024 * 16];
            ushort sendBufferLen = 0;
            var responseCodes = new ST_MULTIPLE_RETURN_CODE[1024];
            var ticket = new ST_TICKET();
            UInt32 rcvTag = 0;
            byte[] rcvBuffer = new byte[1024 * 16];
            ushort rcvBufferLen = 0;
            ushort responseCodeLength = 512;
            sendBufferLen = (ushort)GetBatchCommand(myDoc);
            // Nothing was queued, so there is nothing to send and no transaction was opened.
            if (sendBufferLen == 0)
            {
                ClearCommandBatch();
                return null;
            }

            ushort i = 0;
            ulong pulTransaction = 0;
            // Walks the TLV blocks GetBatchCommand built, reading each tag and length and copying
            // the value out. The loop stops after the last byte or at the first non-zero result.
            while (i < sendBufferLen && retCode == 0)
            {
                i += (ushort)GMPSmartDLL.gmpReadTLVtag(ref rcvTag, myDoc, i);
                i += (ushort)GMPSmartDLL.gmpReadTLVlen_HL(ref rcvBufferLen, myDoc, i);
                Buffer.BlockCopy(myDoc, i, rcvBuffer, 0, rcvBufferLen);
                i += rcvBufferLen;
                switch (rcvTag)
                {
                    case MULTIPLE_COMMAND_TAG:
                    case 0xFF8B89:
                        // The current handle goes in and the device's handle comes out, and it is
                        // stored directly. The batch begins with a start command, so a new
                        // document's transaction handle arrives here.
                        pulTransaction = GetTransactionHandle();
                        retCode = Json_GMPSmartDLL.FP3_MultipleCommand(CurrentInterface,
                            ref pulTransaction, ref responseCodes, ref responseCodeLength, rcvBuffer, rcvBufferLen, ref ticket, 100000);
                        _logger.LogInfo("FP3_MultipleCommand", retCode);
                        ActiveTransactionHandle = pulTransaction;
                        break;
                    case 0xFF8A80:
                    case 0xFF8B80:
                        // These two tags are not sent; they set a non-zero code that ends the loop
                        // and leads to the failure path.
                        retCode = 0xFFFF;
                        break;
                }
            }

            if (retCode == 0)
            {
                var sb = new StringBuilder();
                // responseCodeLength is passed by reference, so the device can change how many
                // entries are read; the loop also stops at the array size.
                for (int k = 0; k < responseCodeLength && k < responseCodes.Length; k++)
                {
                    byte[] byteArray = new byte[256];
                    if (responseCodes[k] != null)
                    {
                        // Entries with a zero sub-command index or zero sub-command are skipped,
                        // so they add no message and cannot trigger the online check.
                        if (responseCodes[k].indexOfSubCommand == 0 || responseCodes[k].subCommand == 0)
                            continue;
                        GMPSmartDLL.GetErrorMessage(responseCodes[k].retcode, byteArray);
                    }
                    sb.AppendLine(GMP_Tools.SetEncoding(byteArray));
                    // A sub-command asking to go online leads to CloseForBatch, which voids the
                    // transaction; only a failure of that step marks the document failed.
                    if (responseCodes[k]?.retcode == FP3_SUB_NEED_TO_GO_ONLINE)
                    {
                        if (!CloseForBatch())
                        {
                            batchResponse.Success = false;
                        }
                    }
                }
                var commandErrorsMessage = sb.ToString();

                batchResponse.Zno = ticket.ZNo.ToString();
                batchResponse.FisNo = ticket.FNo.ToString();

                // The ticket date is yyMMdd and the time HHmmss, and the year is taken as 2000 +
                // yy. Time is set only when a date is present.
                if (ticket.szTicketDate != null && !JsonStringExtender.IsEmpty(ticket.szTicketDate))
                {
                    var yy = ticket.szTicketDate.Substring(0, 2);
                    var mm = ticket.szTicketDate.Substring(2, 2);
                    var dd = ticket.szTicketDate.Substring(4, 2);

                    var h = ticket.szTicketTime.Substring(0, 2);
                    var m = ticket.szTicketTime.Substring(2, 2);
                    var s = ticket.szTicketTime.Substring(4, 2);
                    batchResponse.Time = new DateTime(2000 + int.Parse(yy), int.Parse(mm), int.Parse(dd), int.Parse(h), int.Parse(m), int.Parse(s));
                }
                ClearCommandBatch();

                return batchResponse;
            }

            ClearCommandBatch();
            HandleErrorCode(retCode);
            return null;
        }

        /// <summary>
        /// Reads the current ticket of the open transaction with the same option-flags request
        /// VoidAll uses, returning null if either call fails.
        /// </summary>
        ST_TICKET GetLastTicket()
        {
            uint ret = 0;

            var responseData = new ST_TICKET();

            ulong TransactionFlags = 0;
            int subCommand = 0;
            int mask = 7;
            ret = GMPSmartDLL.FP3_OptionFlags(CurrentInterface, GetTransactionHandle(), ref TransactionFlags, (uint)mask, (uint)subCommand, 10000);
            _logger.LogInfo("FP3_OptionFlags", ret);
            if (ret != FP3_RET_SUCCESS)
            {
                HandleErrorCode("FP3_OptionFlags", ret);
                return null;
            }

            ret = Json_GMPSmartDLL.FP3_GetTicket(CurrentInterface, GetTransactionHandle(), ref responseData, 10000);
            _logger.LogInfo("FP3_GetTicket", ret);
            if (ret != FP3_RET_SUCCESS)
            {
                HandleErrorCode("FP3_GetTicket", ret);
                return null;
            }
            return responseData;
        }

        /// <summary>
        /// Prints the totals and payments section. The message-fetch result means the device wants
        /// the ticket read; if its FE_PRINTED flag is then set, the stage is done. Otherwise the
        /// call is retried by recursion, and that retry has no count limit.
        /// </summary>
        bool PrintTotalsAndPayments()
        {
            var ret = GMPSmartDLL.FP3_PrintTotalsAndPayments(CurrentInterface, GetTransactionHandle(), 10000);
            _logger.LogInfo("FP3_PrintTotalsAndPayments", ret);
            if (ret == FP3_MF_MESSAGE_FETCH)
            {
                var ticket = GetLastTicket();
                if (ticket == null)
                    return false;
                if ((ticket.TransactionFlags & (uint)TransactionFlags.FE_PRINTED) != 0)
                    return true;

                return PrintTotalsAndPayments();
            }

            if (ret != FP3_RET_SUCCESS)
            {
                HandleErrorCode("FP3_VoidAll", ret);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same retry pattern for the before-fiscal-memory stage, stopping once its printed flag is
        /// set.
        /// </summary>
        bool PrintBeforeMF()
        {
            var ret = GMPSmartDLL.FP3_PrintBeforeMF(CurrentInterface, GetTransactionHandle(), 10000);
            _logger.LogInfo("FP3_PrintBeforeMF", ret);
            if (ret == FP3_MF_MESSAGE_FETCH)
            {
                var ticket = GetLastTicket();
                if (ticket == null)
                    return false;
                if ((ticket.TransactionFlags & (uint)TransactionFlags.FE_PRINTED_BMF) != 0)
                    return true;
                return PrintBeforeMF();
            }

            if (ret != FP3_RET_SUCCESS)
            {
                HandleErrorCode("FP3_VoidAll", ret);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same retry pattern for the fiscal-memory print stage, with the same printed-flag test.
        /// </summary>
        bool PrintMF()
        {
            var ret = GMPSmartDLL.FP3_PrintMF(CurrentInterface, GetTransactionHandle(), 10000);
            _logger.LogInfo("FP3_PrintMF", ret);
            if (ret == FP3_MF_MESSAGE_FETCH)
            {
                var ticket = GetLastTicket();
                if (ticket == null)
                    return false;
                if ((ticket.TransactionFlags & (uint)TransactionFlags.FE_PRINTED_POST_FP3PRINT) != 0)
                    return true;
                return PrintMF();
            }

            if (ret != FP3_RET_SUCCESS)
            {
                HandleErrorCode("FP3_VoidAll", ret);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Prints footer messages in one call. A null or empty list returns true without contacting
        /// the device. The message-fetch result reads the ticket and counts as success without
        /// checking its flags.
        /// </summary>
        bool PrintUserMessage(List<MessageItem> FooterMessages)
        {
            uint ret = 0;
            ST_TICKET responseData = new ST_TICKET();
            if (FooterMessages != null && FooterMessages.Count > 0)
            {
                ST_USER_MESSAGE[] userMessages = new ST_USER_MESSAGE[FooterMessages.Count];
                int i = 0;
                foreach (var item in FooterMessages)
                {
                    userMessages[i] = new ST_USER_MESSAGE();
                    // len counts the characters of Text, not encoded bytes.
                    userMessages[i].len = (ushort)item.Text.Length;
                    userMessages[i].message = item.Text;

                    // Flags are ORed together from separate groups. For example, bold, centered
                    // and SIZE_32 give 0x8 | 0x20 | 0x2 = 0x2A. SIZE_24 and left alignment add no
                    // bits. Types, alignments or sizes not listed add nothing.
                    uint printFlag = 0;

                    if (item.IsBold)
                        printFlag |= 0x8;

                    switch (item.MsgType)
                    {
                        case MessageTypes.KUCUK_FONT:
                            printFlag |= 0x100;
                            break;
                        case MessageTypes.TEXT:
                            printFlag |= 0x800;
                            break;
                        case MessageTypes.ALT_CIZGI:
                            printFlag |= 0x400;
                            break;

                    }

                    switch (item.Alignment)
                    {
                        case FontAlignment.LEFT:
                            //we are already left aligned; we initialized so
                            break;
                        case FontAlignment.RIGHT:
                            printFlag |= 0x10;
                            break;
                        case FontAlignment.CENTER:
                            printFlag |= 0x20;
                            break;
                    }

                    switch (item.Size)
                    {
                        case FontSizes.SIZE_12:
                            printFlag |= 0x1;
                            break;
                        case FontSizes.SIZE_16:
                            printFlag |= 0x1000;
                            break;
                        case FontSizes.SIZE_24:
                            break;
                        case FontSizes.SIZE_32:
                            printFlag |= 0x2;
                            break;
                        case FontSizes.SIZE_38:
                            printFlag |= 0x2000;
                            break;
                        case FontSizes.SIZE_48:
                            printFlag |= 0x4;
                            break;
                    }

                    userMessages[i].flag = printFlag;

                    i++;
                }

                ret = Json_GMPSmartDLL.FP3_PrintUserMessage_Ex(CurrentInterface, GetTransactionHandle(), ref userMessages, (ushort)FooterMessages.Count, ref responseData, 10000);
                _logger.LogInfo("FP3_PrintUserMessage_Ex", ret);
                if (ret == FP3_MF_MESSAGE_FETCH)
                {
                    GetLastTicket();
                    return true;
                }

                if (ret != FP3_RET_SUCCESS)
                {
                    HandleErrorCode("FP3_VoidAll", ret);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Builds one header message and queues it in the batch rather than sending it. Flags are
        /// built the same way as in PrintUserMessage. Barcode messages use the extended prepare
        /// call.
        /// </summary>
        void PrepareMessage(MessageItem msg)
        {
            ST_USER_MESSAGE[] userMessages = new ST_USER_MESSAGE[1];
            userMessages[0] = new ST_USER_MESSAGE();
            userMessages[0].len = (ushort)msg.Text.Length;
            userMessages[0].message = msg.Text;

            uint printFlag = 0;

            if (msg.IsBold)
                printFlag |= 0x8;

            switch (msg.MsgType)
            {
                case MessageTypes.KUCUK_FONT:
                    printFlag |= 0x100;
                    break;
                case MessageTypes.TEXT:
                    printFlag |= 0x800;
                    break;
                case MessageTypes.ALT_CIZGI:
                    printFlag |= 0x400;
                    break;
            }

            switch (msg.Alignment)
            {
                case FontAlignment.LEFT:
                    //we are already left aligned; we initialized so
                    break;
                case FontAlignment.RIGHT:
                    printFlag |= 0x10;
                    break;
                case FontAlignment.CENTER:
                    printFlag |= 0x20;
                    break;
            }

            switch (msg.Size)
            {
                case FontSizes.SIZE_12:
                    printFlag |= 0x1;
                    break;
                case FontSizes.SIZE_16:
                    printFlag |= 0x1000;
                    break;
                case FontSizes.SIZE_24:
                    break;
                case FontSizes.SIZE_32:
                    printFlag |= 0x2;
                    break;
                case FontSizes.SIZE_38:
                    printFlag |= 0x2000;
                    break;
                case FontSizes.SIZE_48:
                    printFlag |= 0x4;
                    break;
            }

            userMessages[0].flag = printFlag;
            // Each prepare call writes into a cleared 1024-byte buffer and returns how many bytes
            // it used. That count becomes the record length in AddIntoCommandBatch.
            int commandBufferLen = 0;
            byte[] commandBuffer = new byte[1024];

            if (msg.MsgType == MessageTypes.BARCODE)
            {
                Array.Clear(commandBuffer, 0, commandBuffer.Length);
                commandBufferLen = Json_GMPSmartDLL.prepare_PrintUserMessage_Ex(commandBuffer,
                                commandBuffer.Length, ref userMessages, 1);
                AddIntoCommandBatch(MULTIPLE_COMMAND_TAG,
                                    commandBuffer, commandBufferLen);
                _logger.LogInfo("prepare_PrintUserMessage_Ex");
            }
            else
            {
                Array.Clear(commandBuffer, 0, commandBuffer.Length);
                commandBufferLen = Json_GMPSmartDLL.prepare_PrintUserMessage(commandBuffer,
                                commandBuffer.Length, ref userMessages, 1);
                AddIntoCommandBatch(MULTIPLE_COMMAND_TAG,
                                    commandBuffer, commandBufferLen);
                _logger.LogInfo("prepare_PrintUserMessage");
            }
        }

        /// <summary>
        /// Validates the request, then builds the document in a batch for every type except
        /// refunds. Cari-hesap collection is recorded next, then payments are taken one by one with
        /// retries. If they all succeed, the four print stages run before the transaction is
        /// closed. Each failure returns a response with Success false, and validation failures
        /// carry the reason in ErrorMsg.
        /// </summary>
        public DocumentResponse CreateDocumentBulk(DocumentRequest model)
        {
            var response = new DocumentResponse();
            response.DocumentId = model.DocumentId;
            try
            {
                // Rules checked before any device call. Percentage discounts, on lines or on the
                // document, may not carry a description. A percentage discount may not be 0, and
                // neither may a value discount. Expense slips take no discounts at all. Header and
                // footer messages may not use the SPACE or LINE types.
                if (model.Items != null)
                {
                    if (model.Items.Where(d => d.Discount != null &&
                    d.Discount.Type == OkcDiscountTypes.PERCENT &&
                    !JsonStringExtender.IsEmpty(d.Discount.Description)).Count() > 0)
                        throw new Exception("Yüzdesel satır indirimi varken indirim açıklaması girilemez.");
                }
                if (model.Items != null)
                {
                    if (model.Items.Where(d => d.Discount != null && d.Discount.Type == OkcDiscountTypes.PERCENT && d.Discount.Percentage == 0).Count() > 0)
                        throw new Exception("Yüzdesel satır indirimi varken indirim değeri 0 olamaz.");
                }
                if (model.Items != null)
                {
                    if (model.Items.Where(d => d.Discount != null && d.Discount.Type == OkcDiscountTypes.VALUE && d.Discount.Amount == 0).Count() > 0)
                        throw new Exception("Tutarsal satır indirimi varken indirim değeri 0 olamaz.");
                }
                if (model.Discount != null && model.Discount.Type == OkcDiscountTypes.PERCENT && !JsonStringExtender.IsEmpty(model.Discount.Description))
                    throw new Exception("Yüzdesel dip indirimi varken indirim açıklaması girilemez.");

                if (model.Discount != null && model.Discount.Type == OkcDiscountTypes.PERCENT && model.Discount.Percentage == 0)
                    throw new Exception("Yüzdesel dip indirimi varken indirim değeri 0 olamaz.");

                if (model.Discount != null && model.Discount.Type == OkcDiscountTypes.VALUE && model.Discount.Amount == 0)
                    throw new Exception("Tutarsal dip indirimi varken indirim değeri 0 olamaz.");

                if (model.DocType == OkcDocumentTypes.GIDERPUSULASI)
                {
                    if (model.Items.Where(d => d.Discount != null).Any() || model.Discount != null)
                        throw new Exception("Gider pusulasında indirim olamaz.");
                }
                if (model.HeaderMessages != null)
                {
                    if (model.HeaderMessages.Where(d => d.MsgType == MessageTypes.SPACE || d.MsgType == MessageTypes.LINE).Any())
                        throw new Exception("Kullanıcı mesajlarında boşluk, çizgi seçenekleri kullanılamaz.");
                }
                if (model.FooterMessages != null)
                {
                    if (model.FooterMessages.Where(d => d.MsgType == MessageTypes.SPACE || d.MsgType == MessageTypes.LINE).Any())
                        throw new Exception("Kullanıcı mesajlarında boşluk, çizgi seçenekleri kullanılamaz.");
                }
            }
            catch (Exception exc)
            {
                response.Success = false;
                response.ErrorMsg = exc.Message;
                _logger.LogError(exc.Message);
                return response;
            }

            var uniqueId = new byte[] { 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255, 255,
                        255, 255, 255, 255, 255, 255, 255, 255, 255 };

            byte[] commandBuffer = new byte[1024];
            int commandBufferLen = 0;

            // Refund documents skip the batch entirely: no start, header or items are sent. Their
            // payments go through the standalone banking refund in ProcessPayment.
            if (model.DocType != OkcDocumentTypes.IADE_FISI)
            {
                // Queue order matters to the device: start, option flags, header messages, invoice
                // or expense-slip data, ticket header, then each item with its own discount, and
                // last the document discount. The start opens the transaction whose handle
                // ProcessBatchCommand stores.
                commandBufferLen = GMPSmartDLL.prepare_Start(commandBuffer, commandBuffer.Length, uniqueId,
                                              24, null, 0, null, 0);
                AddIntoCommandBatch(MULTIPLE_COMMAND_TAG, commandBuffer, commandBufferLen);
                _logger.LogInfo("prepare_Start");

                Array.Clear(commandBuffer, 0, commandBuffer.Length);
                commandBufferLen = GMPSmartDLL.prepare_OptionFlags(commandBuffer, commandBuffer.Length,
                                                  7, 0);
                AddIntoCommandBatch(MULTIPLE_COMMAND_TAG, commandBuffer, commandBufferLen);
                _logger.LogInfo("prepare_OptionFlags");

                // Document types not listed below keep the Z-report ticket type.
                TTicketType ticketType = TTicketType.TZReport;
                switch (model.DocType)
                {
                    case OkcDocumentTypes.FIS:
                        ticketType =
                            TTicketType.TProcessSale;
                        break;
                    case OkcDocumentTypes.EARSIV:
                    case OkcDocumentTypes.EFATURA:
                        ticketType = TTicketType.TInvoice;
                        break;
                    case OkcDocumentTypes.YEMEKCEKI:
                        ticketType = TTicketType.TYemekceki;
                        break;
                    case OkcDocumentTypes.GIDERPUSULASI:
                        ticketType = TTicketType.TGiderPusulasi;
                        break;
                    case OkcDocumentTypes.CARIHESAP_TAHSILAT:
                        ticketType = TTicketType.TCariHesap;
                        break;
                    case OkcDocumentTypes.IADE_FISI:
                        ticketType = TTicketType.TRefund;
                        break;
                }

                if (model.HeaderMessages != null && model.HeaderMessages.Count > 0)
                {
                    foreach (var item in model.HeaderMessages)
                    {
                        PrepareMessage(item);
                    }
                }

                if (model.DocType == OkcDocumentTypes.EFATURA || model.DocType == OkcDocumentTypes.EARSIV)
                {
                    ST_INVIOCE_INFO stInvoice = new ST_INVIOCE_INFO();
                    // source takes the numeric value of the document type. The document number is
                    // converted to BCD in a 25-byte field.
                    stInvoice.source = (byte)model.DocType;
                    stInvoice.no = new byte[25];
                    UtilityTools.ConvertAscToBcdArray(model.OkcFatura.DocNo, ref stInvoice.no, stInvoice.no.Length);
                    // An 11-character identity number fills tck_no; any other length fills vk_no
                    // instead.
                    if (model.OkcFatura.Vkn.Length == 11)
                    {
                        stInvoice.tck_no = new byte[12];
                        UtilityTools.ConvertAscToBcdArray(model.OkcFatura.Vkn, ref stInvoice.tck_no, stInvoice.tck_no.Length);
                    }
                    else
                    {
                        stInvoice.vk_no = new byte[12];
                        UtilityTools.ConvertAscToBcdArray(model.OkcFatura.Vkn, ref stInvoice.vk_no, stInvoice.vk_no.Length);
                    }
                    stInvoice.date = new byte[3];
                    // yyMMdd becomes three bytes and is then reversed to day, month, year order.
                    // For example, year byte, month byte and day byte become day byte, month byte
                    // and year byte.
                    UtilityTools.ConvertStringToHexArray(model.OkcFatura.DocDate.ToString("yyMMdd"), ref stInvoice.date, 3);
                    Array.Reverse(stInvoice.date);

                    Array.Clear(commandBuffer, 0, commandBuffer.Length);
                    commandBufferLen = Json_GMPSmartDLL.prepare_SetInvoice(commandBuffer, commandBuffer.Length, ref stInvoice);
                    AddIntoCommandBatch(MULTIPLE_COMMAND_TAG, commandBuffer, commandBufferLen);
                    _logger.LogInfo("prepare_SetInvoice");
                }
                else if (model.DocType == OkcDocumentTypes.GIDERPUSULASI)
                {
                    ST_GIDER_PUSULASI sendData = new ST_GIDER_PUSULASI
                    {
                        AliciUnvan = model.OkcGiderPusulasi.AliciUnvan, //GIDER PUSULASI ALICI ÜNVAN BİLGİSİ
                        AliciAdres = model.OkcGiderPusulasi.AliciAdres, //GIDER PUSULASI ALICI ADRES BİLGİSİ
                        AliciAdiSoyadi = model.OkcGiderPusulasi.AliciAdSoyad, //GIDER PUSULASI ALICI ADI SOYADI BİLGİSİ
                        SaticiAdiSoyadi = model.OkcGiderPusulasi.SatisAdSoyad, //GIDER PUSULASI SATICI ADI SOYADI BİLGİSİ
                        FaturaTarih = model.OkcGiderPusulasi.FaturaTarihi.ToString("dd.MM.yyyy"), //ALINAN MAL HİZMETE AİT FATURANIN TARİH BİLGİSİ
                        FaturaSeri = model.OkcGiderPusulasi.FaturaSeri
                    };
                    // The sequence number is sent as text, and the amounts are marked as
                    // tax-inclusive.
                    sendData.FaturaSira = model.OkcGiderPusulasi.FaturaSira.ToString();
                    sendData.KDVDahil = true;

                    Array.Clear(commandBuffer, 0, commandBuffer.Length);
                    commandBufferLen = Json_GMPSmartDLL.prepare_SendGiderPusulasi(commandBuffer,
                                                        commandBuffer.Length,
                                                        ref sendData);
                    AddIntoCommandBatch(MULTIPLE_COMMAND_TAG,
                                        commandBuffer, commandBufferLen);
                    _logger.LogInfo("prepare_SendGiderPusulasi");
                }

                Array.Clear(commandBuffer, 0, commandBuffer.Length);
                commandBufferLen = GMPSmartDLL.prepare_TicketHeader(commandBuffer, commandBuffer.Length,
                                                    ticketType);
                AddIntoCommandBatch(MULTIPLE_COMMAND_TAG, commandBuffer,
                                    commandBufferLen);
                _logger.LogInfo("prepare_TicketHeader");

                if (model.Items != null)
                {
                    int subDoc = 0;
                    foreach (var item in model.Items)
                    {
                        // The request's department is 1-based and the device's is 0-based, so
                        // department 1 becomes index 0. Price goes in hundredths, cut off like
                        // payment amounts, and Quantity is cut to a whole count.
                        var document = new ST_ITEM
                        {
                            type = (byte)ItemType.SATIS,
                            subType = (byte)ItemSubType.NORMAL,
                            deptIndex = (byte)(item.Departmant - 1),
                            amount = (uint)(item.Price * 100),
                            currency = (uint)ECurrency.CURRENCY_TL,
                            count = (uint)item.Quantity,
                            unitType = (byte)EItemUnitTypes.ITEM_NONE,
                            pluPriceIndex = 0,
                            countPrecition = 0,
                            name = item.Name,
                            barcode = item.Barcode
                        };
                        // Items with a unit are sent with three decimal places: a quantity of 1.25
                        // becomes a count of 1250 with countPrecition 3.
                        if (item.Unit > 0)
                        {
                            document.unitType = (byte)item.Unit;
                            document.countPrecition = 3;
                            document.count = (uint)(item.Quantity * 1000);
                        }

                        Array.Clear(commandBuffer, 0, commandBuffer.Length);
                        commandBufferLen = Json_GMPSmartDLL.prepare_ItemSale(commandBuffer,
                                                            commandBuffer.Length, ref document);
                        AddIntoCommandBatch(MULTIPLE_COMMAND_TAG, commandBuffer,
                                            commandBufferLen);
                        _logger.LogInfo("prepare_ItemSale");

                        // A line discount refers to its item by subDoc, the zero-based position of
                        // the item in the request. A value discount goes in hundredths with its
                        // description, or empty bytes when none is given. A percentage is cast to
                        // a byte, so any fractional part is dropped.
                        if (item.Discount != null)
                        {

                            if (item.Discount.Type == OkcDiscountTypes.VALUE)
                            {
                                uint priceDiscount = (uint)(item.Discount.Amount * 100);
                                byte[] msg = GMP_Tools.GetBytesFromString(item.Discount.Description ?? "");
                                Array.Clear(commandBuffer, 0, commandBuffer.Length);
                                commandBufferLen = GMPSmartDLL.prepare_Minus_Ex(
                                                                    commandBuffer,
                                                                    commandBuffer.Length,
                                                                    priceDiscount,
                                                                    msg,
                                                                    (ushort)subDoc);
                                AddIntoCommandBatch(MULTIPLE_COMMAND_TAG,
                                                    commandBuffer, commandBufferLen);
                                _logger.LogInfo("prepare_Minus_Ex");
                            }
                            else if (item.Discount.Type == OkcDiscountTypes.PERCENT)
                            {
                                byte percentageDiscount = (byte)item.Discount.Percentage;
                                Array.Clear(commandBuffer, 0, commandBuffer.Length);
                                commandBufferLen = GMPSmartDLL.prepare_Dec(
                                                                 commandBuffer,
                                                                 commandBuffer.Length,
                                                                 percentageDiscount,
                                                                 (ushort)subDoc);
                                AddIntoCommandBatch(MULTIPLE_COMMAND_TAG,
                                                    commandBuffer, commandBufferLen);
                                _logger.LogInfo("prepare_Dec");
                            }
                        }

                        subDoc++;
                    }
                    //total discount to the end
                    if (model.Discount != null)
                    {
                        // The document discount is queued only inside the Items block, so a
                        // request with null Items sends none.
                        int totalIndex = SUB_DOC_FOOTER;
                        if (model.Discount.Type == OkcDiscountTypes.VALUE)
                        {
                            uint priceDiscount = (uint)(model.Discount.Amount * 100);
                            byte[] msg = GMP_Tools.GetBytesFromString(model.Discount.Description ?? "");
                            Array.Clear(commandBuffer, 0, commandBuffer.Length);
                            commandBufferLen = GMPSmartDLL.prepare_Minus_Ex(
                                                                commandBuffer,
                                                                commandBuffer.Length,
                                                                priceDiscount,
                                                                msg,
                                                                (ushort)totalIndex);

                            AddIntoCommandBatch(MULTIPLE_COMMAND_TAG,
                                                commandBuffer, commandBufferLen);
                            _logger.LogInfo("prepare_Minus_Ex");
                        }
                        else if (model.Discount.Type == OkcDiscountTypes.PERCENT)
                        {
                            byte percentageDiscount = (byte)model.Discount.Percentage;
                            Array.Clear(commandBuffer, 0, commandBuffer.Length);
                            commandBufferLen = GMPSmartDLL.prepare_Dec(
                                                                 commandBuffer,
                                                                 commandBuffer.Length,
                                                                 percentageDiscount,
                                                                 (ushort)totalIndex);
                            AddIntoCommandBatch(MULTIPLE_COMMAND_TAG,
                                                commandBuffer, commandBufferLen);
                            _logger.LogInfo("prepare_Dec");
                        }
                    }
                }
                response = ProcessBatchCommand();
                if (response == null)
                {
                    // A transaction the batch's start opened is voided and closed.
                    VoidAll(null);
                    return new DocumentResponse()
                    {
                        Success = false,
                        DocumentId = model.DocumentId
                    };
                }
                response.DocumentId = model.DocumentId;
                // A sub-command that needed the device online has had the transaction voided.
                if (!response.Success)
                    return response;
            }

            #region CARİ TAHSİLAT
            // The amount passed is the sum of all payment amounts in hundredths. Blank fields are
            // sent as empty strings, and the invoice date is sent as ddMMyy. A failure returns
            // before any payment is attempted.
            if (model.DocType == OkcDocumentTypes.CARIHESAP_TAHSILAT)
            {
                var responseData = new ST_TICKET();
                var total = (uint)(model.Payments.Sum(x => x.Amount) * 100);

                var ret = Json_GMPSmartDLL.Json_FP3_CariHesap(CurrentInterface, GetTransactionHandle(), total, ref responseData,
                    JsonStringExtender.IsEmpty(model.OkcCariTahsilat.AdSoyad) ? "" : model.OkcCariTahsilat.AdSoyad,
                    JsonStringExtender.IsEmpty(model.OkcCariTahsilat.Tc) ? "" : model.OkcCariTahsilat.Tc,
                    JsonStringExtender.IsEmpty(model.OkcCariTahsilat.Vkn) ? "" : model.OkcCariTahsilat.Vkn,
                    JsonStringExtender.IsEmpty(model.OkcCariTahsilat.FaturaDocNo) ? "" : model.OkcCariTahsilat.FaturaDocNo,
                    model.OkcCariTahsilat.FaturaTarihi.ToString("ddMMyy"), 10000);
                _logger.LogInfo("Json_FP3_CariHesap", ret);
                if (ret != FP3_RET_SUCCESS)
                {
                    HandleErrorCode(ret);
                    return new DocumentResponse()
                    {
                        Success = false,
                        DocumentId = model.DocumentId
                    };
                }
            }
            #endregion

            // count is the number of payments that succeeded so far. It is passed as paymentIndex
            // so each response is read from its own ticket slot.
            var isSuccessfulPayment = true;
            var count = 0;
            response.Payments = new List<OkcPaymentResponse>();
            foreach (var payment in model.Payments)
            {
                if (!isSuccessfulPayment)
                    break;
                var retryCounter = 0;
                OkcPaymentResponse paymentResponse;
                // Each payment is tried at least once and at most PaymentRetryCounter times. A
                // counter of 0 or 1 gives a single attempt, and 3 gives up to three.
                do
                {
                    // The cancel variant is chosen when either the expense-slip or the refund
                    // section of the request is marked Iptal.
                    paymentResponse = ProcessPayment(payment, count, model.DocType, (model.OkcGiderPusulasi != null && model.OkcGiderPusulasi.Iptal) || (model.IadeFisi != null && model.IadeFisi.Iptal));
                    if (paymentResponse.Success)
                        break;

                    retryCounter++;
                } while (retryCounter < model.PaymentRetryCounter);

                // After a payment fails for good, only the payments that succeeded earlier are
                // voided, along with the whole document. The flag then breaks out of the loop on
                // its next pass.
                if (!paymentResponse.Success)
                {
                    //halt further payments
                    isSuccessfulPayment = false;

                    //cancel processed payments
                    VoidAll(response.Payments);
                    continue;
                }

                //add response
                response.Payments.Add(paymentResponse);

                count++;
            }

            // The print stages must run in this order: totals and payments, before-fiscal-memory,
            // footer messages, fiscal memory. A failed stage closes the transaction and returns at
            // once, so the drawer is not opened in that case.
            if (isSuccessfulPayment)
            {
                if (!PrintTotalsAndPayments())
                {
                    Close();
                    response.Success = false;
                    return response;
                }

                if (!PrintBeforeMF())
                {
                    Close();
                    response.Success = false;
                    return response;
                }

                if (!PrintUserMessage(model.FooterMessages))
                {
                    Close();
                    response.Success = false;
                    return response;
                }

                if (!PrintMF())
                {
                    Close();
                    response.Success = false;
                    return response;
                }

                Close();
                response.Success = true;
            }
            else
            {
                Close();
                response.Success = false;
            }
            // Reached after a complete document and after a payment failure, so the drawer can
            // open in either case when requested.
            if (model.OkcOpenDrawer)
                OpenDrawer();

            return response;
        }

        /// <summary>
        /// Opens the cash drawer on the paired interface; no transaction is involved.
        /// </summary>
        public bool OpenDrawer()
        {
            var ret = GMPSmartDLL.FP3_FunctionOpenDrawer(CurrentInterface);
            _logger.LogInfo("FP3_FunctionOpenDrawer", ret);
            if (ret != FP3_RET_SUCCESS)
            {
                HandleErrorCode(ret);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs a device report or function. Password, Z and receipt-number cases read model, so it
        /// must be non-null for them. The device result is logged and decides the return value.
        /// </summary>
        public bool SendFunction(OkcReportTypes report, OkcZFisBilgi model = null)
        {
            uint ret = 0;
            ST_FUNCTION_PARAMETERS functionParameters = new ST_FUNCTION_PARAMETERS();
            // Report types not listed below fall back to the Z report with no password set.
            FunctionFlags sendFunction = FunctionFlags.GMP_EXT_DEVICE_FUNC_BIT_Z_RAPOR;
            switch (report)
            {
                case OkcReportTypes.Z_REPORT:
                    sendFunction = FunctionFlags.GMP_EXT_DEVICE_FUNC_BIT_Z_RAPOR;
                    functionParameters.Password.supervisor = model.Password;
                    break;
                case OkcReportTypes.X_REPORT:
                    sendFunction = FunctionFlags.GMP_EXT_DEVICE_FUNC_BIT_X_RAPOR;
                    functionParameters.Password.supervisor = model.Password;
                    break;
                case OkcReportTypes.LOAD_PARAMETERS:
                    sendFunction = FunctionFlags.GMP_EXT_DEVICE_FUNC_BIT_PARAM_YUKLE;
                    break;
                case OkcReportTypes.LAST_COPY:
                    sendFunction = FunctionFlags.GMP_EXT_DEVICE_FUNC_EKU_RAPOR_SON_KOPYA;
                    break;
                case OkcReportTypes.LAST_FIS_COPY:
                    sendFunction = FunctionFlags.GMP_EXT_DEVICE_FUNC_EKU_RAPOR_SON_FIS_KOPYA;
                    functionParameters.Password.supervisor = model.Password;
                    // Start and finish are both set to the same Z and receipt number, so the range
                    // covers exactly one receipt.
                    functionParameters.start.ZNo = (uint)model.ZNo;
                    functionParameters.finish.ZNo = (uint)model.ZNo;
                    functionParameters.start.FNo = (uint)model.FisNo;
                    functionParameters.finish.FNo = (uint)model.FisNo;
                    break;
                case OkcReportTypes.EKU:
                    sendFunction = FunctionFlags.GMP_EXT_DEVICE_FUNC_EKU_RAPOR_DETAIL;
                    break;
                case OkcReportTypes.EKU_OZET:
                    sendFunction = FunctionFlags.GMP_EXT_DEVICE_FUNC_EKU_RAPOR_SUMMARY;
                    break;
            }
            ret = Json_GMPSmartDLL.FP3_FunctionReports(CurrentInterface, (int)sendFunction, ref functionParameters, 120000);
            _logger.LogInfo("FP3_FunctionReports " + sendFunction.ToString(), ret);
            HandleErrorCode(ret);
            return ret == FP3_RET_SUCCESS;
        }

        /// <summary>
        /// Copies a local file to the device at "/HOST/" plus FileName, in 1024-byte chunks at
        /// increasing offsets. A missing local file returns false before any device call. An empty
        /// file sends nothing and returns true.
        /// </summary>
        public bool UploadLogo(OkcFileUpload model)
        {
            uint ret = 0;
            if (!File.Exists(model.FilePath))
                return false;
            // Non-ASCII file names are sent as UTF-8 bytes.
            var devicePath = Encoding.UTF8.GetBytes("/HOST/" + model.FileName);
            using (var reader = new BinaryReader(File.Open(model.FilePath, FileMode.Open)))
            {
                long length = reader.BaseStream.Length;
                byte[] fileBuffer = new byte[1024];
                // i is the device-side offset of the next chunk, and j is the number of bytes in
                // fileBuffer. A 2500-byte file is written at offset 0 (1024 bytes), then at 1024
                // (1024 bytes), then the remaining 452 at 2048.
                int i = 0;
                short j = 0;
                for (int k = 0; k < length; k++)
                {
                    // A full buffer is sent before the next byte is read, so each chunk stays
                    // exactly 1024 bytes.
                    if (j == 1024)
                    {
                        // A busy device is retried every second with no limit. Any other failure
                        // stops the upload.
                        do
                        {
                            ret = GMPSmartDLL.FP3_FileSystem_FileWrite(CurrentInterface, devicePath, i, 0, fileBuffer, j);
                            if (ret == FP3_BUSY)
                            {
                                Thread.Sleep(1000);
                            }
                        } while (ret == FP3_BUSY);
                        if (ret != FP3_RET_SUCCESS)
                        {
                            HandleErrorCode(ret);
                            return false;
                        }
                        i += j;
                        j = 0;
                    }
                    fileBuffer[j++] = reader.ReadByte();
                }
                // The final partial chunk uses the same retry on busy; any other failure ends the
                // loop, and its code goes to HandleErrorCode and decides the return value.
                if (j != 0)
                {
                    do
                    {
                        ret = GMPSmartDLL.FP3_FileSystem_FileWrite(CurrentInterface, devicePath, i, 0, fileBuffer, j);
                        if (ret == FP3_BUSY)
                        {
                            Thread.Sleep(1000);
                        }
                        else if (ret != FP3_RET_SUCCESS)
                            break;
                    } while (ret == FP3_BUSY);
                }
            }

            HandleErrorCode(ret);

            return ret == FP3_RET_SUCCESS;
        }
    }
}
