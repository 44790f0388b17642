/*
 * One payment: its type, an index, and the amount paid, which is zero by default.
 */
using System;
using Telbetra.Pos.BaseLibrary.Models;

namespace Telbetra.PosLibrary.Hugin.Models
{
    public class PaymentInfo
    {
        public PaymentTypes Type;
        public int Index;
        public decimal PaidTotal = 0.00m; 
    }

}
