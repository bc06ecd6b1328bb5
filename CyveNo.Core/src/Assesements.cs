/*
 * A flat assessment record for display and exchange: the payer, merchant, agency and revenue it
 * belongs to, its reference, payment and assessment numbers, the amounts billed, paid and
 * outstanding, and who created and approved it and when. The properties only hold values, and no
 * method checks or derives any of them.
 */
using System;

namespace CyveNo.Core
{
    public class Assesements
    {
        public Int64 AssessmentId { get; set; }

        public String MerchantCode { get; set; }

        public String Location { get; set; }

        public String AgentUtin { get; set; }

        public String CreatedBy { get; set; }

        public String ApprovedBy { get; set; }

        /// <summary>
        /// CreatedOn and ApprovedOn are nullable, while AssessmentDate further down is not and
        /// reads DateTime.MinValue when never set.
        /// </summary>
        public DateTime? CreatedOn { get; set; }

        public DateTime? ApprovedOn { get; set; }

        public int TaxYear { get; set; }

        public String AssessmentRefNo { get; set; }

        public String PaymentCode { get; set; }

        public String PayerName { get; set; }

        public String Telephone { get; set; }

        public String Address { get; set; }

        /// <summary>
        /// The three amounts are nullable, so an unset total, payment or balance is null rather
        /// than zero.
        /// </summary>
        public Decimal? TotalAmount { get; set; }

        public Decimal? AmountPaid { get; set; }

        public Decimal? AssessmentBalance { get; set; }
        public String Narration { get; set; }

        public String RevenueCode { get; set; }

        public String RevenueName { get; set; }

        public String AgencyCode { get; set; }

        public String AgencyName { get; set; }

        public String PlatformCode { get; set; }

        public int? ParentId { get; set; }

        public Boolean PartPaymentAllow { get; set; }

        public Boolean IsFresh { get; set; }

        public int? IncomeSourceClassifyId { get; set; }

        public String PayerEmail { get; set; }

        public DateTime AssessmentDate { get; set; }

        public int AssessmentYear { get; set; }

        public String PaymentReferenceNo { get; set; }

        public String AssessmentNo { get; set; }

        public String MDA { get; set; }

        public String RevenueHeadCode { get; set; }
    }

}
