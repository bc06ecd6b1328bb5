/*
 * One tax credit: an amount and a transaction type against an assessment reference number.
 */
using System;

namespace CyveNo.Data
{
    public partial class TaxCredit
    {
        public long TaxCreditId { get; set; }
        public string AssessmentRefNo { get; set; }
        public string TransactionType { get; set; }
        public decimal TaxcrAmt { get; set; }
    }
}
