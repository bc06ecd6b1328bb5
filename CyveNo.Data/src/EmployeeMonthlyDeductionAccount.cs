/*
 * Holds one monthly deduction amount per tax payer, agent, period and month.
 * MapToEmployeeMonthlyDeductionAccounts builds these from EmployeeMonthlyReturn rows: it takes
 * Amount from TaxDeducted and builds Narration and ReferenceNo.
 */
using System;

namespace CyveNo.Data
{
    public partial class EmployeeMonthlyDeductionAccount
    {
        public long MonthlyDeductionAccountId { get; set; }
        public int MerchantId { get; set; }
        public string TaxPayerReferenceNumber { get; set; }
        public string TaxAgentReferenceNumber { get; set; }
        public int PeriodID { get; set; }
        public int MonthId { get; set; }
        public decimal Amount { get; set; }
        public string Narration { get; set; }
        public string ReferenceNo { get; set; }
        public string CreatedBy { get; set; }
        public System.DateTime CreatedDate { get; set; }
    }
}
