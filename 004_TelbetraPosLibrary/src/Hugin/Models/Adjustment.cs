/*
 * Holds one adjustment: an amount or a percentage, a type that defaults to DISCOUNT, and two note
 * lines.
 */
using System;

namespace Telbetra.PosLibrary.Hugin.Models
{
    public class Adjustment
    {
        public Decimal Amount;
        public int percentage;
        public AdjustmentType Type = AdjustmentType.DISCOUNT;
        public String NoteLine1;
        public String NoteLine2;
    }

    public enum AdjustmentType
    {
        DISCOUNT
    }

}
