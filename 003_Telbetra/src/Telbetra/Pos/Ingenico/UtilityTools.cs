/*
 * Static helpers for the Ingenico GMP layer: they turn native error codes into readable text, copy
 * strings into caller-supplied byte buffers, make grayscale copies of bitmaps and map native
 * payment records into OkcPaymentResponse. The two mapping overloads run the same steps in the
 * same order: copy the bank fields, falling back to defaults when there is no bank data, build the
 * error text, then translate the subtype and type codes. The methods share no state, so they can
 * be called in any order.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Security.Cryptography;
using GmpSampleSim;
using Telbetra.Pos.BaseLibrary.Models;
using Telbetra.Pos.BaseLibrary.Utils;

namespace Telbetra.Pos.Ingenico
{
    class UtilityTools
    {
        public static string DisplayErrorMessage(string functionName, UInt32 errorCode)
        {
            // The native call writes the message text into this 256-byte buffer, and
            // GMP_Tools.SetEncoding then decodes it.
            byte[] errMsgArray = new byte[256];
            GMPSmartDLL.GetErrorMessage(errorCode, errMsgArray);

            string errStr = "";
            if (functionName != null)
            {
                errStr = functionName + " - ";
            }

            // "X4" pads to at least four upper-case hex digits, so error code 10 gives "Hata Kodu
            // = 10 (0x000A) : " followed by the decoded message.
            errStr += "Hata Kodu = " + errorCode.ToString() + " (0x" + errorCode.ToString("X4") + ") : " + GMP_Tools.SetEncoding(errMsgArray);
            return errStr;
        }

        public static void ConvertAscToBcdArray(string str, ref byte[] arr, int arrLen)
        {
            arrLen = str.Length;
            // Copies the first str.Length bytes of the Encoding.Default form of str to the start
            // of arr. Array.Copy throws if arr is shorter than that.
            Array.Copy(Encoding.Default.GetBytes(str), 0, arr, 0, str.Length);
        }

        public static void ConvertStringToHexArray(String s, ref byte[] Out_byteArr, int byteArrLen)
        {
            // Each pair of characters is one byte, so an odd-length string silently drops its last
            // character.
            byte[] arr = new byte[s.Length / 2];
            for (int i = 0; i < arr.Length; i++)
            {
                String str = s.Substring(i * 2, 2);
                // Parses the pair as base-16, so "0A1F" gives {0x0A, 0x1F}. A pair that is not
                // valid hex makes Convert.ToByte throw a FormatException.
                arr[i] = Convert.ToByte(str, 16);
            }
            byteArrLen = arr.Length;
            // Out_byteArr must hold at least s.Length / 2 bytes, or Array.Copy throws.
            Array.Copy(arr, 0, Out_byteArr, 0, arr.Length);
        }

        /// <summary>
        /// Each output channel becomes 0.3R + 0.59G + 0.11B, and alpha is kept. A pure red pixel
        /// (255, 0, 0) becomes gray 76 or 77. The caller owns the returned bitmap and must dispose
        /// of it.
        /// </summary>
        public static Bitmap MakeGrayscale(Bitmap original)
        {
            //create a blank bitmap the same size as original
            Bitmap newBitmap = new Bitmap(original.Width, original.Height);

            //get a graphics object from the new image
            Graphics g = Graphics.FromImage(newBitmap);

            //create the grayscale ColorMatrix
            ColorMatrix colorMatrix = new ColorMatrix(
               new float[][]
              {
                 new float[] {.3f, .3f, .3f, 0, 0},
                 new float[] {.59f, .59f, .59f, 0, 0},
                 new float[] {.11f, .11f, .11f, 0, 0},
                 new float[] {0, 0, 0, 1, 0},
                 new float[] {0, 0, 0, 0, 1}
              });

            //create some image attributes
            using (ImageAttributes attributes = new ImageAttributes())
            using (g)
            {
                //set the color matrix attribute
                attributes.SetColorMatrix(colorMatrix);

                //draw the original image on the new image
                //using the grayscale color matrix
                g.DrawImage(original, new Rectangle(0, 0, original.Width, original.Height),
                   0, 0, original.Width, original.Height, GraphicsUnit.Pixel, attributes);
            }
            return newBitmap;
        }

        /// <summary>
        /// Maps a native payment record into OkcPaymentResponse. Amounts come in hundredths, so
        /// payAmount 12345 gives PaidTotal 123.45.
        /// </summary>
        public static OkcPaymentResponse ToOkcPaymentResponse(ST_PAYMENT stPayment)
        {
            // With no bank data the fields take placeholders: BankId and Batch become -1,
            // Installment and Stan become 0, and the text fields become empty. With bank data,
            // Convert.ToInt32 must be able to convert batchNo and stan, or it throws.
            OkcPaymentResponse row = new OkcPaymentResponse
            {
                AuthorizeCode = stPayment.stBankPayment != null ? stPayment.stBankPayment.authorizeCode : "",
                BankId = stPayment.stBankPayment != null ? stPayment.stBankPayment.bankBkmId : -1,
                BankName = stPayment.stBankPayment != null ? stPayment.stBankPayment.bankName : "",
                Batch = stPayment.stBankPayment != null ? Convert.ToInt32(stPayment.stBankPayment.batchNo) : -1,
                Installment = stPayment.stBankPayment != null ? stPayment.stBankPayment.numberOfInstallments : 0,
                MerchantId = stPayment.stBankPayment != null ? stPayment.stBankPayment.merchantId : "",
                PaidTotal = stPayment.payAmount / 100m,
                Rrn = stPayment.stBankPayment != null ? stPayment.stBankPayment.rrn : "",
                Stan = stPayment.stBankPayment != null ? Convert.ToInt32(stPayment.stBankPayment.stan) : 0,
                TerminalId = stPayment.stBankPayment != null ? stPayment.stBankPayment.terminalId : "",
                LoyaltyAmount = stPayment.stBankPayment != null && stPayment.stBankPayment.stBankSubPaymentInfo != null ? Convert.ToInt64(stPayment.stBankPayment.stBankSubPaymentInfo.Sum(d => d.amount)) / 100m : 0,
            };

            // Error text is built only when both ErrorCode and AppErrorCode are non-empty. The
            // result reads "ErrorCode ErrorMsg AppErrorCode AppErrorMsg", with one space between
            // the two parts.
            if (stPayment.stBankPayment != null && stPayment.stBankPayment.stPaymentErrMessage != null
                && !stPayment.stBankPayment.stPaymentErrMessage.ErrorCode.IsEmpty()
                && !stPayment.stBankPayment.stPaymentErrMessage.AppErrorCode.IsEmpty())
            {
                var err = stPayment.stBankPayment.stPaymentErrMessage;
                if (!err.ErrorCode.IsEmpty())
                {
                    row.Error = $"{err.ErrorCode} {err.ErrorMsg}";
                }

                if (!err.AppErrorCode.IsEmpty())
                {
                    if (!row.Error.IsEmpty())
                    {
                        row.Error += " ";
                    }

                    row.Error += $"{err.AppErrorCode} {err.AppErrorMsg}";
                }
            }

            // The raw subtype is cast to the enum, so a number outside the listed members falls to
            // the default branch and gives INVALID.
            var stPaymentSubtype = (EPaymentSubtypes)stPayment.subtypeOfPayment;
            switch (stPaymentSubtype)
            {
                case EPaymentSubtypes.PAYMENT_SUBTYPE_SALE:
                case EPaymentSubtypes.PAYMENT_SUBTYPE_INSTALMENT_SALE:
                    // Plain sales and instalment sales are both reported as SALE.
                    row.SubType = PaymentSubTypes.SALE;
                    break;
                case EPaymentSubtypes.PAYMENT_SUBTYPE_PROCESS_ON_POS:
                    row.SubType = PaymentSubTypes.ONPOS;
                    break;
                case EPaymentSubtypes.PAYMENT_SUBTYPE_ADVANCE_REFUND:
                case EPaymentSubtypes.PAYMENT_SUBTYPE_INSTALLMENT_REFUND:
                case EPaymentSubtypes.PAYMENT_SUBTYPE_REFERENCED_REFUND:
                case EPaymentSubtypes.PAYMENT_SUBTYPE_REFERENCED_REFUND_WITH_CARD:
                case EPaymentSubtypes.PAYMENT_SUBTYPE_REFERENCED_REFUND_WITHOUT_CARD:
                    // All five refund variants are reported as REFUND, so the kind of refund does
                    // not survive the mapping.
                    row.SubType = PaymentSubTypes.REFUND;
                    break;
                default:
                    row.SubType = PaymentSubTypes.INVALID;
                    break;
            }

            // Only codes 1, 4 and 8 are recognised. Every other value becomes INVALID.
            switch (stPayment.typeOfPayment)
            {
                case 1:
                    row.Type = PaymentTypes.CASH;
                    break;
                case 4:
                    row.Type = PaymentTypes.CREDIT;
                    break;
                case 8:
                    row.Type = PaymentTypes.YEMEKCEKI;
                    break;
                default:
                    row.Type = PaymentTypes.INVALID;
                    break;
            }

            return row;
        }

        /// <summary>
        /// Runs the same mapping for a ST_PAYMENT_RESPONSE. LoyaltyAmount is never set here, so it
        /// keeps the default value of OkcPaymentResponse.
        /// </summary>
        public static OkcPaymentResponse ToOkcPaymentResponse(ST_PAYMENT_RESPONSE stPayment)
        {
            // The same placeholders apply here, and the same Convert.ToInt32 conversions of
            // batchNo and stan apply when bank data is present.
            OkcPaymentResponse row = new OkcPaymentResponse
            {
                AuthorizeCode = stPayment.stBankPayment != null ? stPayment.stBankPayment.authorizeCode : "",
                BankId = stPayment.stBankPayment != null ? stPayment.stBankPayment.bankBkmId : -1,
                BankName = stPayment.stBankPayment != null ? stPayment.stBankPayment.bankName : "",
                Batch = stPayment.stBankPayment != null ? Convert.ToInt32(stPayment.stBankPayment.batchNo) : -1,
                Installment = stPayment.stBankPayment != null ? stPayment.stBankPayment.numberOfInstallments : 0,
                MerchantId = stPayment.stBankPayment != null ? stPayment.stBankPayment.merchantId : "",
                PaidTotal = stPayment.payAmount / 100m,
                Rrn = stPayment.stBankPayment != null ? stPayment.stBankPayment.rrn : "",
                Stan = stPayment.stBankPayment != null ? Convert.ToInt32(stPayment.stBankPayment.stan) : 0,
                TerminalId = stPayment.stBankPayment != null ? stPayment.stBankPayment.terminalId : "",
            };

            // The error text is built only when both codes are non-empty, in the same format as
            // the ST_PAYMENT overload.
            if (stPayment.stBankPayment != null && stPayment.stBankPayment.stPaymentErrMessage != null
                && !stPayment.stBankPayment.stPaymentErrMessage.ErrorCode.IsEmpty()
                && !stPayment.stBankPayment.stPaymentErrMessage.AppErrorCode.IsEmpty())
            {
                var err = stPayment.stBankPayment.stPaymentErrMessage;
                if (!err.ErrorCode.IsEmpty())
                {
                    row.Error = $"{err.ErrorCode} {err.ErrorMsg}";
                }

                if (!err.AppErrorCode.IsEmpty())
                {
                    if (!row.Error.IsEmpty())
                    {
                        row.Error += " ";
                    }

                    row.Error += $"{err.AppErrorCode} {err.AppErrorMsg}";
                }
            }

            // Subtype values outside the listed cases become INVALID.
            var stPaymentSubtype = (EPaymentSubtypes)stPayment.subtypeOfPayment;
            switch (stPaymentSubtype)
            {
                case EPaymentSubtypes.PAYMENT_SUBTYPE_SALE:
                case EPaymentSubtypes.PAYMENT_SUBTYPE_INSTALMENT_SALE:
                    row.SubType = PaymentSubTypes.SALE;
                    break;
                case EPaymentSubtypes.PAYMENT_SUBTYPE_PROCESS_ON_POS:
                    row.SubType = PaymentSubTypes.ONPOS;
                    break;
                case EPaymentSubtypes.PAYMENT_SUBTYPE_ADVANCE_REFUND:
                case EPaymentSubtypes.PAYMENT_SUBTYPE_INSTALLMENT_REFUND:
                case EPaymentSubtypes.PAYMENT_SUBTYPE_REFERENCED_REFUND:
                case EPaymentSubtypes.PAYMENT_SUBTYPE_REFERENCED_REFUND_WITH_CARD:
                case EPaymentSubtypes.PAYMENT_SUBTYPE_REFERENCED_REFUND_WITHOUT_CARD:
                    row.SubType = PaymentSubTypes.REFUND;
                    break;
                default:
                    row.SubType = PaymentSubTypes.INVALID;
                    break;
            }

            // The type codes match the other overload: 1 gives CASH, 4 gives CREDIT, 8 gives
            // YEMEKCEKI, and any other value gives INVALID.
            switch (stPayment.typeOfPayment)
            {
                case 1:
                    row.Type = PaymentTypes.CASH;
                    break;
                case 4:
                    row.Type = PaymentTypes.CREDIT;
                    break;
                case 8:
                    row.Type = PaymentTypes.YEMEKCEKI;
                    break;
                default:
                    row.Type = PaymentTypes.INVALID;
                    break;
            }

            return row;
        }
    }
}
