/*
 * Holds one employment on an assessment (employer, start date, designation and an optional last
 * promotion date) and owns its per-item detail rows.
 */
using System;
using System.Collections.Generic;

namespace CyveNo.Data
{
    public partial class PayerReturnsEmploymentItem
    {
        /// <summary>
        /// Starts the detail collection empty so amounts can be added straight away.
        /// </summary>
        public PayerReturnsEmploymentItem()
        {
            this.PayerReturnsEmploymentItemDetails = new HashSet<PayerReturnsEmploymentItemDetail>();
        }

        public long PayerEmploymentItemId { get; set; }
        public string EmployerName { get; set; }
        public System.DateTime EmploymentDate { get; set; }
        public string Designation { get; set; }
        /// <summary>
        /// May be null, whereas EmploymentDate cannot be.
        /// </summary>
        public Nullable<System.DateTime> LastPromotionDate { get; set; }
        public long AssessmentId { get; set; }

        public virtual Assessment Assessment { get; set; }
        public virtual ICollection<PayerReturnsEmploymentItemDetail> PayerReturnsEmploymentItemDetails { get; set; }
    }
}
