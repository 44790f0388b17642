/*
 * Extends the base response with card-payment fields: the installment applied, the provision,
 * acquirer, issuer, batch and Stan numbers, the card's first six digits and three monetary totals.
 */
namespace Telbetra.PosLibrary.Hugin.Models
{
    public class HuginCreditResponse : HuginResponse
    {
        public int AppliedInstallment { get; set; }
        public int ProvisionId { get; set; }
        public int AcquirerId { get; set; }
        public int IssuerId { get; set; }
        public int Batch { get; set; }
        public int Stan { get; set; }
        public string CardFirstSix { get; set; }
        public decimal SubTotal { get; set; }
        public decimal Amount { get; set; }
        public decimal TotalPaid { get; set; }

    }
}
