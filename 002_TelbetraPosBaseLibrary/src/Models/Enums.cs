/*
 * Enumerations shared by the request and response models and by the pipe command protocol.
 */
namespace Telbetra.Pos.BaseLibrary.Models
{
    public enum OkcReportTypes
    {
        Z_REPORT,
        X_REPORT,
        LOAD_PARAMETERS,
        LAST_COPY,
        LAST_FIS_COPY,
        EKU,
        EKU_OZET
    }

    public enum FontAlignment
    {
        LEFT,
        CENTER,
        RIGHT
    }
    public enum FontSizes
    {
        SIZE_12,
        SIZE_16,
        SIZE_24,
        SIZE_32,
        SIZE_38,
        SIZE_48,
        SIZE_64,
        SIZE_128
    }
    /// <summary>
    /// TL has an explicit value, so casting it to int yields 949.
    /// </summary>
    public enum CurrencyTypes:int
    {
        TL=949
    }
    public enum PaymentSubTypes
    {
        /// <summary>
        /// INVALID is 0, so a field of this type that is never assigned reads as INVALID.
        /// </summary>
        INVALID = 0, ONPOS = 1, SALE = 2, REFUND = 3
    }
    public enum PaymentTypes
    {
        /// <summary>
        /// INVALID is 0, so a PaymentItem whose Type is never set reports INVALID.
        /// </summary>
        INVALID = 0, CASH = 1, CREDIT = 2, YEMEKCEKI = 3, ACIKHESAP = 4, HAVALE = 5, CEK = 6
    }
    public enum MessageTypes
    {
        TEXT, BARCODE, QRCODE, BITMAP, LINE, SPACE, KUCUK_FONT, ALT_CIZGI
    }
    public enum OkcDocumentTypes
    {
        FIS, EFATURA, EARSIV, YEMEKCEKI, GIDERPUSULASI, CARIHESAP_TAHSILAT, IADE_FISI, EKUSATIS
    }
    public enum OkcDiscountTypes
    {
        PERCENT, VALUE
    }

    /// <summary>
    /// No member is 0, so an unset OkcCustomerTypes field holds 0 and matches neither GERCEK nor
    /// TUZEL.
    /// </summary>
    public enum OkcCustomerTypes
    {
        GERCEK = 1, TUZEL = 2
    }
    /// <summary>
    /// Every name has exactly five characters, which matches the five-character prefix that
    /// PipeUtil.ParseCommand cuts and parses.
    /// </summary>
    public enum IngenicoCommands
    {
        START, PINGG, GETAX, GEDEP,
        SEDEP, GEBNK, GEYMK, VOIDA,
        CDOCU, RPRTZ, RPRTX, RPREK,
        RPREO, LOADP, LSTCO, LSTFC,
        UPFLE, ODRAW, OKAAY, ERROR
    }
}
