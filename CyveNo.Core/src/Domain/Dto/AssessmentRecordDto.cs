/*
 * One stored tax assessment: number, date, year and fiscal period, income, reliefs, deductions,
 * taxable income and tax amounts, payment and receipt details, validation and approval flags with
 * approval counts, deletion fields, and delivery flags.
 */
using System;

namespace CyveNo.Core.Domain.Dto
{
    public class AssessmentRecordDto
    {

        public long AssessmentId { get; set; }
        public DateTime AssessmentDate { get; set; }
        public int AssessmentYear { get; set; }
        public string AssessmentNo { get; set; }
        public int MerchantId { get; set; }
        public int PeriodID { get; set; }
        public string TaxPayerReferenceNumber { get; set; }
        public int Months { get; set; }
        public int AssessmentCount { get; set; }
        public decimal GrossIncome { get; set; }
        public decimal TotalReliefs { get; set; }
        public decimal TotalDeductions { get; set; }
        public decimal TaxableIncome { get; set; }
        public decimal TaxPayable { get; set; }
        public decimal TaxCredit { get; set; }
        public decimal TaxPaid { get; set; }
        /// <summary>
        /// NetPayable is the only nullable amount, and nothing here derives it from TaxPayable,
        /// TaxCredit or TaxPaid, so whatever sets the record decides its value or leaves it null.
        /// </summary>
        public decimal? NetPayable { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedDate { get; set; }
        public Guid TransactionId { get; set; }
        public bool IsPaymentNormalise { get; set; }
        public string PaymentReceipt { get; set; }
        public string RegMode { get; set; }
        public bool IsValid { get; set; }
        /// <summary>
        /// Three-state, so an unset value stays distinct from false until a reader folds null into
        /// false.
        /// </summary>
        public bool? IsValidated { get; set; }
        public bool? IsApproved { get; set; }
        public string AssessmentNote { get; set; }
        /// <summary>
        /// Deletion is a flag plus DeletedBy and a nullable DeletedDate, so the record object stays
        /// in place after it is marked deleted.
        /// </summary>
        public bool IsDeleted { get; set; }
        public string DeletedBy { get; set; }
        public DateTime? DeletedDate { get; set; }
        public long RevenueOfficeId { get; set; }
        public int? IncomeSourceClassifyId { get; set; }
        public int MaxApprovalCount { get; set; }
        public int ApprovalCount { get; set; }

        public bool IsUploaded { get; set; }
        public bool IsFresh { get; set; }
        public long? UserId { get; set; }
        public bool IsMailSent { get; set; }
        public bool IsDownloadedToPDMS { get; set; }
        public string PaymentCode { get; set; }
    }
}
