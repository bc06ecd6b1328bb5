/*
 * Holds one life assurance policy on an assessment (insurer name, policy number, self-insured
 * flag, sum insured and optional maturity date) and owns its detail rows.
 */
using System;
using System.Collections.Generic;

namespace CyveNo.Data
{
    public partial class PayerReturnsLifeAssuranceItem
    {
        /// <summary>
        /// Starts the detail collection empty so rows can be added without a null check.
        /// </summary>
        public PayerReturnsLifeAssuranceItem()
        {
            this.PayerReturnsLifeAssuranceItemDetails = new HashSet<PayerReturnsLifeAssuranceItemDetail>();
        }

        public long LifeAssuranceItemId { get; set; }
        public string InsuranceName { get; set; }
        public string PolicyNo { get; set; }
        public bool IsSelfInsured { get; set; }
        public decimal SumInsured { get; set; }
        public Nullable<System.DateTime> MaturityDate { get; set; }
        public long AssessmentId { get; set; }

        public virtual Assessment Assessment { get; set; }
        public virtual ICollection<PayerReturnsLifeAssuranceItemDetail> PayerReturnsLifeAssuranceItemDetails { get; set; }
    }
}
