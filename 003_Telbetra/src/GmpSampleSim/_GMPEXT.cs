/*
 * Declares enums and structs for device functions, transaction and item classification, unit
 * codes, EKU state, info tags, condition records and bank transaction flag bytes. None of these
 * types has methods; they only give numeric codes names and group related fields. Some enums take
 * consecutive values by position, others have explicit and sometimes sparse values, and several
 * are single-bit masks meant to be combined or tested with bitwise operators. Changing an explicit
 * value or the position of an implicit one changes the number that every user of that member sees.
 */
using System;

namespace GmpSampleSim
{
    /* Internal functions */
    internal enum FunctionFlags
    {
        /// <summary>
        /// Only the first member has an explicit value; each later one is the previous plus one, so
        /// the 41 members run from 1 to 41 (GMP_EXT_DEVICE_FUNC_READ_CARD is 13, the last is 41).
        /// Inserting or reordering a member renumbers everything after it. Despite BIT in some
        /// names, the values are consecutive integers, not single-bit masks, so they cannot be
        /// combined with |.
        /// </summary>
        GMP_EXT_DEVICE_FUNC_BIT_PARAM_YUKLE = 1,
        GMP_EXT_DEVICE_FUNC_BIT_Z_RAPOR,
        GMP_EXT_DEVICE_FUNC_BIT_X_RAPOR,
        GMP_EXT_DEVICE_FUNC_BIT_MALI_RAPOR,
        GMP_EXT_DEVICE_FUNC_BIT_EKU_RAPOR,
        GMP_EXT_DEVICE_FUNC_BIT_MALI_KUMULATIF,
        GMP_EXT_DEVICE_FUNC_BIT_Z_RAPOR_GONDER,
        GMP_EXT_DEVICE_FUNC_BIT_KASIYER_SEC,
        GMP_EXT_DEVICE_FUNC_BIT_KASIYER_LOGOUT,
        GMP_EXT_DEVICE_FUNC_BIT_AVANS,
        GMP_EXT_DEVICE_FUNC_BIT_ODEME,
        GMP_EXT_DEVICE_FUNC_BIT_CEKMECE_ACMA,
        GMP_EXT_DEVICE_FUNC_READ_CARD,
        GMP_EXT_DEVICE_FUNC_GET_CARD_PUAN,
        GMP_EXT_DEVICE_FUNC_BIT_BANKA_GUN_SONU,
        GMP_EXT_DEVICE_FUNC_BIT_BANKA_PARAM_YUKLE,
        GMP_EXT_DEVICE_FUNC_BANKA_IADE,
        GMP_EXT_DEVICE_FUNC_GET_UNIQUE_ID_LIST,
        GMP_EXT_DEVICE_FUNC_EKU_RAPOR_SON_FIS_KOPYA,
        GMP_EXT_DEVICE_FUNC_EKU_RAPOR_SON_KOPYA,
        GMP_EXT_DEVICE_FUNC_EKU_RAPOR_IKI_Z_ARASI,
        GMP_EXT_DEVICE_FUNC_EKU_RAPOR_IKI_TARIH_ARASI,
        GMP_EXT_DEVICE_FUNC_EKU_RAPOR_FISTEN_FISE,
        GMP_EXT_DEVICE_FUNC_EKU_RAPOR_Z_KOPYA,
        GMP_EXT_DEVICE_FUNC_EKU_RAPOR_DETAIL,
        GMP_EXT_DEVICE_FUNC_EKU_RAPOR_SUMMARY,
        GMP_EXT_DEVICE_FUNC_CHANGE_RECEIPT_HEADER,
        GMP_EXT_DEVICE_FUNC_BANKA_IPTAL,
        GMP_EXT_DEVICE_FUNC_KASIYER_TANIMLA,
        GMP_EXT_DEVICE_FUNC_TRANS_INQUERY,
        GMP_EXT_DEVICE_FUNC_TRANS_STATUS,
        GMP_EXT_DEVICE_FUNC_CREATE_UNIQUE_ID,
        GMP_EXT_DEVICE_FUNC_LOAD_BACKGROUND_TO_FRONT,
        GMP_EXT_DEVICE_FUNC_LOYALTY_IDENTIFICATION,
        GMP_EXT_DEVICE_FUNC_GET_INVOICE_INFO,
        GMP_EXT_DEVICE_FUNC_PAYMENT_VAS_IPTAL,
        GMP_EXT_DEVICE_FUNC_CHECK_PAYMENT_STATUS,
        GMP_EXT_DEVICE_FUNC_BIT_AYLIK_RAPOR_GONDER,
        GMP_EXT_DEVICE_FUNC_NTP_CHECK,
        GMP_EXT_DEVICE_FUNC_PAPER_EJECT,
        GMP_EXT_DEVICE_FUNC_BIT_Z_RAPOR_GONDER_P16
    }

    public enum ETransactionFiscalType
    {
        /// <summary>
        /// SALE is 0, so default(ETransactionFiscalType) and any unset field of this type read as a
        /// sale.
        /// </summary>
        TRANSACTION_FISCAL_TYPE_SALE = 0,
        TRANSACTION_FISCAL_TYPE_REFUND = 1,
        TRANSACTION_FISCAL_TYPE_VOID = 2,
        TRANSACTION_FISCAL_TYPE_NON_FISCAL_SALE = 3,
        TRANSACTION_FISCAL_TYPE_INFO = 4,
    }
    public enum EItemUnitTypes
    {
        /// <summary>
        /// Codes come in separate ranges (0 to 4, 11 to 14, 31 to 37, 51 to 62, 71 to 83, 91 to
        /// 100). An integer in a gap, such as 5 or 20, still casts to this enum without error but
        /// matches no member, so Enum.IsDefined returns false for it.
        /// </summary>
        ITEM_NONE = 0,
        ITEM_NUMBER = 1,                                                         // numara
        ITEM_KILOGRAM = 2,                                                       // kg
        ITEM_GRAM = 3,                                                           // gr

        ITEM_LITRE = 4,                                                          // litre

        ITEM_DUZINE = 11,                                                        // düzine
        ITEM_DEMET = 12,                                                         // demet
        ITEM_KASA = 13,                                                          // kasa
        ITEM_BAG = 14,                                                           // bag      

        /* weight units */
        ITEM_MILIGRAM = 31,                                                      // mg
        ITEM_TON = 32,                                                           // ton
        ITEM_ONS = 33,                                                           // ons
        ITEM_DESIGRAM = 34,                                                      // dg
        ITEM_SANTIGRAM = 35,                                                     // cg
        ITEM_POUND = 36,                                                         // Ib
        ITEM_KENTAL = 37,                                                        // kantar

        /* Length Units */
        ITEM_METRE = 51,                                                         // metre
        ITEM_SANTIMETRE = 52,                                                    // cm
        ITEM_MILIMETRE = 53,                                                     // mm
        ITEM_DEKAMETRE = 54,                                                     // dekametre
        ITEM_HEKTAMETRE = 55,                                                    // hektametre
        ITEM_KILOMETRE = 56,                                                     // km
        ITEM_DESIMETRE = 57,                                                     // dm
        ITEM_MIKRON = 58,                                                        // micro
        ITEM_INC = 59,                                                           // inç
        ITEM_FOOT = 60,                                                          // feet
        ITEM_YARD = 61,                                                          // yard
        ITEM_MIL = 62,                                                           // mil

        /* Volume Metric */
        ITEM_METREKUP = 71,                                                      // m3
        ITEM_DESIMETREKUP = 72,                                                  // dm3
        ITEM_SANTIMETREKUP = 73,                                                 // cm3
        ITEM_MILIMETREKUP = 74,                                                  // mm3
        ITEM_DEKALITRE = 75,                                                     // daL    
        ITEM_HEKTOLITRE = 76,                                                    // hL
        ITEM_KILOLITRE = 77,                                                     // kL
        ITEM_DESILITRE = 78,                                                     // dL        
        ITEM_SANTILITRE = 79,                                                    // cL        
        ITEM_MILILITRE = 80,                                                     // mL        
        ITEM_INCKUP = 81,                                                        // inc3
        ITEM_GALLON = 82,                                                        // gallon
        ITEM_BUSHEL = 83,                                                        // bushel

        /* Area Metric */
        ITEM_METREKARE = 91,                                                     // m2
        ITEM_DEKAMETREKARE = 92,                                                 // dam2 
        ITEM_AR = 93,                                                            // ar
        ITEM_KILOMETREKARE = 94,                                                 // km2 
        ITEM_DESIMETREKARE = 95,                                                 // dm2
        ITEM_SANTIMETREKARE = 96,                                                // cm2 
        ITEM_MILIMETREKARE = 97,                                                 // mm2 
        ITEM_DONUM = 98,                                                         // donum
        ITEM_HEKTAR = 99,                                                        // ha
        ITEM_INCKARE = 100,                                                      //inc2 
    }

    /// <summary>
    /// Implicit values run from 0 to 3, so EKU_STATUS_UNDEFINED is 3 and the default value is
    /// EKU_STATUS_VIRGIN.
    /// </summary>
    public enum EKU_STATUS_t
    {
        EKU_STATUS_VIRGIN = 0,                                              // virgin means not used yet.
        EKU_STATUS_ACTIVE,                                                  // active
        EKU_STATUS_CLOSED,                                                  // renewal or fro some reason closed.
        EKU_STATUS_UNDEFINED
    }

    public struct EKU_INI_CLS_t
    {
        public uint DateTime;                                               // Date and time
        /// <summary>
        /// ZNo and FNo are ushort here and capped at 65535, while ST_FUNCTION_PARAMETERS_POINT
        /// holds the same-named values as uint, so copying from there needs an explicit narrowing
        /// cast.
        /// </summary>
        public ushort ZNo;                                                  // Z sayisi
        public ushort FNo;                                                  // Son fis sonasi
    }

    public struct MEMORY_INFO_t
    {
        /// <summary>
        /// ID is an array reference, so a default MEMORY_INFO_t has ID null and copying the struct
        /// shares the same array; Size is stored separately, and nothing here ties it to ID.Length.
        /// </summary>
        public byte[] ID;
        public ushort Size;
    }

    /// <summary>
    /// Fiscal infos
    /// </summary>
    public enum EInfo
    {
        /// <summary>
        /// Each tag is one more than the one before it, starting from TLV_FUNC_INFO_DEVICE, so the
        /// seven values form one contiguous block.
        /// </summary>
        TLV_FUNC_INFO_DEVICE = 0xEEF0,
        TLV_FUNC_INFO_FISCAL = 0xEEF1,
        TLV_FUNC_INFO_FRAM = 0xEEF2,
        TLV_FUNC_INFO_DB = 0xEEF3,
        TLV_FUNC_INFO_DAILY = 0xEEF4,
        TLV_FUNC_INFO_EVENT = 0xEEF5,
        TLV_FUNC_INFO_EKU = 0xEEF6
    }

    public enum EInvoiceFlags
    {
        /// <summary>
        /// The only member is a single bit and no member is zero, so a value of 0 means no flag is
        /// set but has no name.
        /// </summary>
        INVOICE_FLAG_IRSALIYE = 0x0001
    }

    public struct FISCAL_INTEGRITY_t
    {
        public byte Fiscal;
        public byte Event;
        public byte Daily;
        public byte RFU;
    }

    public enum EConditionIds
    {
        /// <summary>
        /// Values start at 1, so a default ST_CONDITIONAL_IF has an id of 0, which matches neither
        /// member.
        /// </summary>
        GMP3_CONTITION_ID_PAYMENT_TOTAL_AMOUNT = 0x0001,
        GMP3_CONTITION_ID_IS_TICKET_PAYMENT_COMPLETED = 0x0002,
    }

    public enum EConditionTest
    {
        /// <summary>
        /// Implicit values run from 0 to 4 in declared order, so EIsEqual is the test held by a
        /// zeroed ST_CONDITIONAL_IF.
        /// </summary>
        EIsEqual,
        EIsBigger,
        EIsEqualOrBigger,
        EIsSmaller,
        EIsEqualOrSmaller,
    }

    public struct ST_CONDITIONAL_IF
    {
        public EConditionIds id;                                            // can use one of the values above
        public EConditionTest eTestFormule;                                 // test formule
        /// <summary>
        /// The operand is an unsigned 64-bit value while both GOTO fields are 16-bit, so values
        /// above 65535 do not fit in IfTrue_GOTO or IfFalse_GOTO.
        /// </summary>
        public UInt64 ui64TestValue;
        public UInt16 IfTrue_GOTO;
        public UInt16 IfFalse_GOTO;
    }

    public enum ETransactionFlags
    {
        /// <summary>
        /// Each member is a distinct single bit, so members combine with | and are tested with
        /// &amp;; for example, FLG_XTRANS_GMP3 | FLG_XTRANS_FROM_FILE is 0x6. Without a [Flags]
        /// attribute, ToString on such a combination gives the number, not the member names.
        /// </summary>
        FLG_XTRANS_GMP3 = 0x00000002,
        FLG_XTRANS_FROM_FILE = 0x00000004,
        FLG_XTRANS_TAXFREE_PARAMETERS_SET = 0x00000100,
        FLG_XTRANS_TICKETTING_EXISTS = 0x00000200,
        FLG_XTRANS_FULL_RCPT_CANCEL = 0x00001000,
        FLG_XTRANS_NONEY_COLLECTION_EXISTS = 0x00002000,
        FLG_XTRANS_TAXLESS_ITEM_EXISTS = 0x00004000,
        FLG_XTRANS_INVOICE_PARAMETERS_SET = 0x00008000,
        FLG_XTRANS_TICKET_HEADER_PRINTED = 0x00020000,
        FLG_XTRANS_TICKET_TOTALS_AND_PAYMENTS_PRINTED = 0x00040000,
        FLG_XTRANS_TICKET_FOOTER_BEFORE_MF_PRINTED = 0x00080000,
        FLG_XTRANS_TICKET_FOOTER_MF_PRINTED = 0x00100000,
        FLG_XTRANS_ONLINE_INVOICE_PARAMETERS_SET = 0x00200000,
    }

    public enum EItemOptions
    {
        /// <summary>
        /// ITEM_OPTION_TAX_EXCEPTION_TAXLESS and ITEM_TAX_EXCEPTION_VAT_INCLUDED_TO_PRICE share
        /// 4096 (0x1000), so they are one value: == cannot tell them apart, and converting 4096
        /// back to a name may give either. 32768 is 0x8000, a different single bit, so both options
        /// can be set together.
        /// </summary>
        ITEM_OPTION_TAX_EXCEPTION_TAXLESS = 4096,
            ITEM_TAX_EXCEPTION_VAT_INCLUDED_TO_PRICE = 4096, /*!< included to line total AMOUNT--line VAT is 0 (ITEM_OPTION_TAX_EXCEPTION_TAXLESS) */
            ITEM_TAX_EXCEPTION_VAT_NOT_INCLUDED_TO_PRICE = 32768, /*!<  not included to line total AMOUNT--line VAT > 0 */
    }

    public enum ETypeOfMatrahsiz
    {
        /// <summary>
        /// Values start at 1, as in EItemPromotionType and DiscountSubtypes, so an unset field of
        /// any of these types holds 0, which has no member.
        /// </summary>
        MATRAHSIZ_TYPE_ILAC = 1,
        MATRAHSIZ_TYPE_MUAYANE = 2,
        MATRAHSIZ_TYPE_MUAYANE_RECETE = 3,
        MATRAHSIZ_TYPE_INVOICE_COLLECTION = 4,
        MATRAHSIZ_TYPE_DIGER = 5,
    }

    public enum EItemPromotionType
    {
        ITEM_PROMOTION_DISCOUNT = 1,
        ITEM_PROMOTION_INCREASE = 2,
    }

    public enum DiscountSubtypes
    {
        DICOUNT_SUBTYPE_BANKING_INDIRIM = 1,
        DICOUNT_SUBTYPE_RECEIPT_INDIRIM = 2,
        DICOUNT_SUBTYPE_BANKING_INDIRIM_MATRAHSIZ = 3,
        DICOUNT_SUBTYPE_VAS_INDIRIM = 4
    }

    public enum EBANK_APLICATION_TRANSACTION_FLAGS_BYTE_0_t
    {
        /// <summary>
        /// Each member is one bit of a single byte, from 0x80 down to 0x01, with all eight bits
        /// used. Test a received byte with (b &amp; (byte)flag) != 0; for example, 0xA0 has
        /// IMP_APP_TRANS_INFO_FLAG_DEBIT_CARD (0x80) and
        /// IMP_APP_TRANS_INFO_FLAG_CARD_IN_CHIP_READER (0x20) set.
        /// </summary>
        IMP_APP_TRANS_INFO_FLAG_DEBIT_CARD = 0x80,
        IMP_APP_TRANS_INFO_FLAG_INTERNATIONAL_CARD = 0x40,
        IMP_APP_TRANS_INFO_FLAG_CARD_IN_CHIP_READER = 0x20,
        IMP_APP_TRANS_INFO_FLAG_VALIDATOR_AKTARMA_ISLEM = 0x10,
        IMP_APP_TRANS_INFO_FLAG_VALIDATOR_NO_CONNECTTION_FOR_SETTLEMENT = 0x08,
        IMP_APP_TRANS_INFO_FLAG_FALLBACK_TO_MAGSTIPE = 0x04,
        IMP_APP_TRANS_INFO_FLAG_SALE_WITHOUT_CAMPAIGN = 0x02,
        IMP_APP_TRANS_INFO_FLAG_ONUS_CARD = 0x01,
}

    public enum EBANK_APLICATION_TRANSACTION_FLAGS_BYTE_1_t
    {
        /// <summary>
        /// Uses the same one-bit-per-member layout as byte 0 but for the next byte, so a bit's
        /// meaning depends on which byte it came from: 0x01 here is
        /// IMP_APP_TRANS_INFO_FLAG_AMOUNT_FROM_ECR, not IMP_APP_TRANS_INFO_FLAG_ONUS_CARD.
        /// </summary>
        IMP_APP_TRANS_INFO_FLAG_APPROVED_OFFLINE = 0x80,
        IMP_APP_TRANS_INFO_FLAG_APPROVED = 0x40,
        IMP_APP_TRANS_INFO_FLAG_TRANSACTION_VOIDED = 0x20,
        IMP_APP_TRANS_INFO_FLAG_PIN_USED = 0x10,
        IMP_APP_TRANS_INFO_FLAG_SIGNATURE_REQUIRED = 0x08,
        IMP_APP_TRANS_INFO_FLAG_NOT_PRINT_CARD_HOLDER_COPY = 0x04,
        IMP_APP_TRANS_INFO_FLAG_NOT_PRINT_MERCHANT_COPY = 0x02,
        IMP_APP_TRANS_INFO_FLAG_AMOUNT_FROM_ECR = 0x01,
    }
}
