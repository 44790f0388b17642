/*
 * Options for ending a document: an optional barcode, with closing on by default.
 */
using System;

namespace Telbetra.PosLibrary.Hugin.Models
{
    public class EndOfReceipt
    {
        public bool BarcodeFlag;
        public String Barcode;
        public bool CloseReceiptFlag = true;
    }

}
