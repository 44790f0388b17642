/*
 * Converts decimals to and from whole-number units (hundredths for amounts, thousandths for
 * quantities) and formats amounts as text with a comma decimal separator.
 */
using System.Globalization;

namespace Telbetra.PosLibrary.Hugin.Extenders
{
    public static class DecimalExtender
    {

        public static string ToDecimalTrText(this decimal value)
        {
            // Two decimals, comma separator and no grouping, so 1234.5 becomes "1234,50".
            return value.ToString("N2", new NumberFormatInfo
            {
                NumberDecimalSeparator = ",",
                NumberGroupSeparator = ""
            });
        }

        public static ulong ToPosAmount(this decimal amount)
        {
            // The cast drops extra digits, so 12.345 becomes 1234; negative values throw
            // OverflowException.
            return (ulong)(amount * 100);
        }

        public static uint ToPosQuantity(this decimal amount)
        {
            return (uint)(amount * 1000);
        }

        public static decimal FromPosAmount(this uint posAmount)
        {
            // Reverses ToPosAmount: 1234 becomes 12.34.
            return (decimal)posAmount / 100;
        }
    }
}
