/*
 * Keeps campaign offers in an in-memory list, either building each ST_TEKLIF from seven separate
 * values passed to addTeklif or storing one the caller has already built.
 */
using System.Collections.Generic;

namespace GmpSampleSim
{
    public class ST_KAMPANYA
    {
        /// <summary>
        /// Offers stay in the order they were added; nothing here removes duplicates or checks the
        /// values.
        /// </summary>
        public List<ST_TEKLIF> stTeklifler = new List<ST_TEKLIF>();

        public class ST_TEKLIF
        {
            public byte OfferType;
            public string TransId;
            public uint DiscountAmount;
            public byte DiscountType;
            public byte DiscountID;
            public uint ObjectNumber;
            public string Text;
        }

        public void addTeklif(byte OfferType, string TransId, uint DiscountAmount, byte DiscountType, byte DiscountID, uint ObjectNumber, string Text)
        {
            ST_TEKLIF stTeklif = new ST_TEKLIF();
            stTeklif.OfferType = OfferType;
            stTeklif.TransId = TransId;
            stTeklif.DiscountAmount = DiscountAmount;
            stTeklif.DiscountType = DiscountType;
            stTeklif.DiscountID = DiscountID;
            stTeklif.ObjectNumber = ObjectNumber;
            stTeklif.Text = Text;
            stTeklifler.Add(stTeklif);
        }

        /// <summary>
        /// Stores the caller's reference itself, so later changes to that object show up in the
        /// list; a null argument is also added as an entry.
        /// </summary>
        public void addTeklif(ST_TEKLIF stTeklif)
        {
            stTeklifler.Add(stTeklif);
        }
    }
}
