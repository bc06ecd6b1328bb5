/*
 * Records one monthly deduction amount for a tax agent by fiscal period, year and month, with
 * creation audit fields.
 */
using System;

namespace CyveNo.Data
{
    public partial class MonthlyDeductionReturn
    {
        public int MonthlyDeductionId { get; set; }
        public string TaxAgentReferenceNumber { get; set; }
        public int PeriodID { get; set; }
        public int Year { get; set; }
        public decimal Amount { get; set; }
        /// <summary>
        /// Month and MonthName are set separately; nothing here keeps them in step with each other
        /// or with Month1.
        /// </summary>
        public int Month { get; set; }
        public string MonthName { get; set; }
        public System.DateTime CreatedDate { get; set; }
        public string CreatedBy { get; set; }

        public virtual FiscalPeriod FiscalPeriod { get; set; }
        public virtual Month Month1 { get; set; }
        public virtual TaxAgent TaxAgent { get; set; }
    }
}
