/*
 * A stored assessment of one payer for one year and period: income by source, reliefs, deductions,
 * taxable income, credits, and tax payable and paid, with approval, validation, deletion, payment,
 * upload and mailing flags. Navigation properties reach the income source classification,
 * merchant, revenue office and payer, and collections reach the details, documents, objections,
 * payer returns items and tax certificate payment lines. The data context's queries select
 * assessments by these flags, by number and by payer reference, and before each save it sets
 * NetPayable from the tax fields.
 */
using System;
using System.Collections.Generic;

namespace CyveNo.Data
{
    public partial class Assessment
    {
        /// <summary>
        /// Every collection starts as an empty HashSet, so items can be added to a new assessment
        /// before it is saved or loaded.
        /// </summary>
        public Assessment()
        {
            this.AssessmentDetails = new HashSet<AssessmentDetail>();
            this.AssessmentDocuments = new HashSet<AssessmentDocument>();
            this.AssessmentObjections = new HashSet<AssessmentObjection>();
            this.PayerReturnsBusinessItems = new HashSet<PayerReturnsBusinessItem>();
            this.PayerReturnsChildrenAllowanceItems = new HashSet<PayerReturnsChildrenAllowanceItem>();
            this.PayerReturnsDependentRelativeItems = new HashSet<PayerReturnsDependentRelativeItem>();
            this.PayerReturnsEmploymentItems = new HashSet<PayerReturnsEmploymentItem>();
            this.PayerReturnsHealthInsuranceItems = new HashSet<PayerReturnsHealthInsuranceItem>();
            this.PayerReturnsHousingFundItems = new HashSet<PayerReturnsHousingFundItem>();
            this.PayerReturnsIncomeWithDeductionItems = new HashSet<PayerReturnsIncomeWithDeductionItem>();
            this.PayerReturnsLifeAssuranceItems = new HashSet<PayerReturnsLifeAssuranceItem>();
            this.PayerReturnsNonTaxableIncomeItems = new HashSet<PayerReturnsNonTaxableIncomeItem>();
            this.PayerReturnsOtherIncomeItems = new HashSet<PayerReturnsOtherIncomeItem>();
            this.PayerReturnsPensionItems = new HashSet<PayerReturnsPensionItem>();
            this.TaxCertificatePaymentDetails = new HashSet<TaxCertificatePaymentDetail>();
        }

        public long AssessmentId { get; set; }
        public int MerchantId { get; set; }
        public System.DateTime AssessmentDate { get; set; }
        public int AssessmentYear { get; set; }
        public int AssessmentCount { get; set; }
        public string AssessmentNo { get; set; }
        public string AssessmentRefNo { get; set; }
        public string TaxPayerReferenceNumber { get; set; }
        public int PeriodID { get; set; }
        public int Months { get; set; }
        public Nullable<decimal> TotalIncome { get; set; }
        public Nullable<decimal> GrossIncomeSelf { get; set; }
        public Nullable<decimal> GrossIncomeEmployer { get; set; }
        /// <summary>
        /// GetAssessmentIncomeSourceByAssessmentId copies GrossIncome, TotalReliefs and
        /// TaxableIncome into AssessmentIncomeSource, and the relief step then recomputes the last
        /// two.
        /// </summary>
        public decimal GrossIncome { get; set; }
        public decimal TotalReliefs { get; set; }
        /// <summary>
        /// SetTaxInformationAfterRelief adds TotalDeductions to the consolidated relief allowance.
        /// </summary>
        public decimal TotalDeductions { get; set; }
        public decimal TaxableIncome { get; set; }
        public decimal TaxCredit { get; set; }
        public decimal TaxCreditFromEmployer { get; set; }
        /// <summary>
        /// TaxPayable is read as TaxOnAssessment, and together with TaxPaid and TaxCredit it gives
        /// NetPayable.
        /// </summary>
        public decimal TaxPayable { get; set; }
        public decimal TaxPaid { get; set; }
        /// <summary>
        /// Every save replaces NetPayable with TaxPaid + TaxCredit - TaxPayable, so a value set by
        /// hand does not last: paid 30,000, credit 0 and payable 50,000 store -20,000.
        /// </summary>
        public Nullable<decimal> NetPayable { get; set; }
        public string PaymentReceipt { get; set; }
        public string PaymentCode { get; set; }
        public System.Guid TransactionId { get; set; }
        public string CreatedBy { get; set; }
        public System.DateTime CreatedDate { get; set; }
        public Nullable<long> UserId { get; set; }
        public string RegMode { get; set; }
        public long RevenueOfficeId { get; set; }
        /// <summary>
        /// A null classification reads as AssessmentTypeId 0 in the income source view, and the
        /// mailing queries filter on this field when they are given a numeric type id.
        /// </summary>
        public Nullable<int> IncomeSourceClassifyId { get; set; }
        public Nullable<short> IndexType { get; set; }
        public string AssessmentNote { get; set; }
        public int MaxApprovalCount { get; set; }
        public int ApprovalCount { get; set; }
        /// <summary>
        /// Only assessments with IsValid true, IsDeleted false and IsApproved exactly true are
        /// offered for mailing, so a null IsApproved counts as not approved.
        /// </summary>
        public bool IsValid { get; set; }
        public Nullable<bool> IsValidated { get; set; }
        public Nullable<bool> IsApproved { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsFresh { get; set; }
        public bool IsPaymentNormalise { get; set; }
        public bool IsUploaded { get; set; }
        /// <summary>
        /// An approved direct assessment stays in GetDirectAssessmentDataToSendForPaymentCode only
        /// while IsMailSent is false.
        /// </summary>
        public bool IsMailSent { get; set; }
        public bool IsDownloadedToPDMS { get; set; }
        public Nullable<bool> IsCleared { get; set; }
        public string DeletedBy { get; set; }
        public Nullable<System.DateTime> DeletedDate { get; set; }

        public virtual IncomeSourceClassification IncomeSourceClassification { get; set; }
        public virtual Merchant Merchant { get; set; }
        public virtual RevenueOffice RevenueOffice { get; set; }
        public virtual TaxPayer TaxPayer { get; set; }
        public virtual ICollection<AssessmentDetail> AssessmentDetails { get; set; }
        public virtual ICollection<AssessmentDocument> AssessmentDocuments { get; set; }
        public virtual ICollection<AssessmentObjection> AssessmentObjections { get; set; }
        public virtual ICollection<PayerReturnsBusinessItem> PayerReturnsBusinessItems { get; set; }
        public virtual ICollection<PayerReturnsChildrenAllowanceItem> PayerReturnsChildrenAllowanceItems { get; set; }
        public virtual ICollection<PayerReturnsDependentRelativeItem> PayerReturnsDependentRelativeItems { get; set; }
        public virtual ICollection<PayerReturnsEmploymentItem> PayerReturnsEmploymentItems { get; set; }
        public virtual ICollection<PayerReturnsHealthInsuranceItem> PayerReturnsHealthInsuranceItems { get; set; }
        public virtual ICollection<PayerReturnsHousingFundItem> PayerReturnsHousingFundItems { get; set; }
        public virtual ICollection<PayerReturnsIncomeWithDeductionItem> PayerReturnsIncomeWithDeductionItems { get; set; }
        public virtual ICollection<PayerReturnsLifeAssuranceItem> PayerReturnsLifeAssuranceItems { get; set; }
        public virtual ICollection<PayerReturnsNonTaxableIncomeItem> PayerReturnsNonTaxableIncomeItems { get; set; }
        public virtual ICollection<PayerReturnsOtherIncomeItem> PayerReturnsOtherIncomeItems { get; set; }
        public virtual ICollection<PayerReturnsPensionItem> PayerReturnsPensionItems { get; set; }
        public virtual ICollection<TaxCertificatePaymentDetail> TaxCertificatePaymentDetails { get; set; }
    }
}
