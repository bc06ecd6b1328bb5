/*
 * Holds one business declared on an assessment: its name, start date, net profit, business type
 * and optional withholding.
 */
using System;

namespace CyveNo.Data
{
    public partial class PayerReturnsBusinessItem
    {
        public long PayerBusinessItemId { get; set; }
        public string BusinessName { get; set; }
        public System.DateTime DateCommenced { get; set; }
        public decimal NetProfit { get; set; }
        public long AssessmentId { get; set; }
        /// <summary>
        /// BusinessTypeId may be null, and BusinessTypeName is a separate string, so it can differ
        /// from the linked BusinessType.
        /// </summary>
        public Nullable<int> BusinessTypeId { get; set; }
        public string BusinessTypeName { get; set; }
        public string IncomeSourceType { get; set; }
        public Nullable<decimal> Withholding { get; set; }

        public virtual Assessment Assessment { get; set; }
        public virtual BusinessType BusinessType { get; set; }
    }
}
