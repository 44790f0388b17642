/*
 * Gathers one document's items, adjustments, payments and footer notes in lists that start empty,
 * so callers can add to them without null checks.
 */
using System.Collections.Generic;

namespace Telbetra.PosLibrary.Hugin.Models
{
    public class HuginDocument
    {
        public List<HuginDocumentLine> FiscalItems = new List<HuginDocumentLine>();
        public List<Adjustment> Adjustments = new List<Adjustment>();
        public List<PaymentInfo> Payments = new List<PaymentInfo>();
        public List<string> FooterNotes = new List<string>();
    }

    
}
