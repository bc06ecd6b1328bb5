/*
 * Plain data carriers for approved tax clearance details: a flat record that joins income and
 * payment fields, and a parent that bundles three child lists of income, business income and
 * payment rows. The only logic is the parent constructor, which creates the three lists empty.
 */
using System;
using System.Collections.Generic;

namespace CyveNo.Core
{
    /// <summary>
    /// Amounts are nullable, so a missing figure reads as null rather than zero, while the int
    /// fields default to 0 and PaymentDate to DateTime.MinValue when unset.
    /// </summary>
    public class ApprovedTccTaxPayerDetailsDto
    {
        public String BusinessName { get; set; }
        public Decimal? TotalIncome { get; set; }
        public Decimal? TaxPaid { get; set; }
        public int TaxYear { get; set; }
        public int TccProduceTaxYear { get; set; }
        public String PaymentReceipt { get; set; }
        public String TccNo { get; set; }
        public DateTime PaymentDate { get; set; }
        public Decimal? AmountPaid { get; set; }
        public String PayerName { get; set; }
    }

    /// <summary>
    /// The income row adds Utin and PayerAddress but has no payment fields; those go in
    /// PushChildPaymentInfoDl.
    /// </summary>
    public class PushChildIncomeInfoDl
    {
        public String BusinessName { get; set; }
        public Decimal? TotalIncome { get; set; }
        public Decimal? TaxPaid { get; set; }
        public int TaxYear { get; set; }
        public int TccProduceTaxYear { get; set; }
        public String TccNo { get; set; }
        public String Utin { get; set; }
        public String PayerName { get; set; }
        public String PayerAddress { get; set; }
    }

    /// <summary>
    /// Business income uses NetProfit, TaxPayable and AssessmentYear in place of TotalIncome,
    /// TaxPaid and TaxYear.
    /// </summary>
    public class PushChildBusinessIncomeInfo
    {
        public String BusinessName { get; set; }
        public Decimal? NetProfit { get; set; }
        public Decimal? TaxPayable { get; set; }
        public int AssessmentYear { get; set; }
    }


    public class PushChildPaymentInfoDl
    {
        public String PaymentReceipt { get; set; }
        public String PayerName { get; set; }
        public DateTime PaymentDate { get; set; }
        public Decimal? AmountPaid { get; set; }
    }

    public class PushParentPaymentInfoDl
    {
        /// <summary>
        /// Each list starts empty, so a new instance can be added to without null checks; the
        /// public setters still let callers replace a list with null.
        /// </summary>
        public PushParentPaymentInfoDl()
        {
            PushChildIncomeInfoDl = new List<PushChildIncomeInfoDl>();
            PushChildPaymentInfoDl = new List<PushChildPaymentInfoDl>();
            PushChildBusinessIncomeInfo = new List<PushChildBusinessIncomeInfo>();
        }

        public List<PushChildIncomeInfoDl> PushChildIncomeInfoDl { get; set; }

        public List<PushChildPaymentInfoDl> PushChildPaymentInfoDl { get; set; }

        public List<PushChildBusinessIncomeInfo> PushChildBusinessIncomeInfo { get; set; }
    }
}
