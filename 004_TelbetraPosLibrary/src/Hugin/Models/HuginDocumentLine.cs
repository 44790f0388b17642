/*
 * One item line: an id, a decimal quantity and price, a name, a barcode, a department id, a status
 * and two note lines.
 */
using System;

namespace Telbetra.PosLibrary.Hugin.Models
{
    public class HuginDocumentLine
    {
        public int Id;
        public Decimal Quantity;
        public Decimal Price;
        public String Name;
        public String Barcode;
        public int DeptId;
        public int Status;
        public String NoteLine1;
        public String NoteLine2;
    }
}
