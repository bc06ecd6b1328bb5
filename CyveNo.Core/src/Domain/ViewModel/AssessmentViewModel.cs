/*
 * An assessment as listed for display, with income, relief, tax and review fields. Computed
 * properties add a payment status and a business name. TaxPaidStatus builds on IsTaxPaid, and
 * PayerBusinessName falls back to a caption chosen from IncomeSourceDefinition.
 */
using System; 

using CyveNo.Core.Extensions;

using GalriNo.Extensions;

namespace CyveNo.Core.Domain.ViewModel
{
	public class AssessmentViewModel
	{
		public long AssessmentId { get; set; }
		public DateTime AssessmentDate { get; set; }
		public int AssessmentYear { get; set; }
		public string AssessmentNo { get; set; }
		public string EncodedAssessmentNo { get; set; }
		public string AssessmentNoticeUrl { get; set; }
		public int MerchantId { get; set; }
		public int PeriodId { get; set; }
		public string TaxPayerReferenceNumber { get; set; }
		public string CourtesyTitle { get; set; }
		public string PayerUtin { get; set; }
		public string PayerName { get; set; }
		public int Months { get; set; }
		public int AssessmentCount { get; set; }

		public decimal? TotalIncome { get; set; }
		public decimal? GrossIncomeSelf { get; set; }
		public decimal? GrossIncomeEmployer { get; set; }
		public decimal GrossIncome { get; set; }
		public decimal TotalReliefs { get; set; }
		public decimal TotalDeductions { get; set; }
		public decimal TaxableIncome { get; set; }
		public decimal TaxPayable { get; set; }
		public decimal TaxCredit { get; set; }
		public decimal TaxPaid { get; set; }
		public decimal? NetPayable { get; set; }

		public string CreatedBy { get; set; }
		public DateTime CreatedDate { get; set; }
		public Guid TransactionId { get; set; }
		public string PaymentReceipt { get; set; }
		public string RegMode { get; set; }
		public bool IsValid { get; set; }
		public bool? IsValidated { get; set; }
		public bool? IsApproved { get; set; }
		public long RevenueOfficeId { get; set; }
		public string RevenueOfficeName { get; set; }
		public string IncomeSourceDefinition { get; set; }
		public bool IsEmployed { get; set; }
		public string Comments { get; set; }
		public bool IsDisapproved { get; set; }
		public AssessmentValidationTranStatus TransType { get; set; }

		public string BusinessName { get; set; }
		public string OrganisationName { get; set; }
		public string OfficeName { get; set; }

		/// <summary>
		/// Rounds NetPayable to a whole number first, so -0.4 becomes 0 and counts as paid, while
		/// -0.6 becomes -1 and does not. A null NetPayable is never paid.
		/// </summary>
		public bool IsTaxPaid => NetPayable.HasValue && Math.Round(NetPayable.Value) >= 0;

		/// <summary>
		/// Checked in order: null gives Not Paid; a size equal to TaxPayable gives Not Paid; unpaid
		/// with TaxPaid plus TaxCredit above zero gives Not Fully Paid; then paid. Example:
		/// TaxPayable 1000, NetPayable -400, TaxPaid 600 gives Not Fully Paid, and NetPayable 0
		/// gives Tax Paid. Because the size check comes first, NetPayable 1000 against TaxPayable
		/// 1000 reads Not Paid.
		/// </summary>
		public string TaxPaidStatus => NetPayable == null
			? "Not Paid"
			: Math.Abs(NetPayable.Value) == TaxPayable
				? "Not Paid"
				: (IsTaxPaid == false) && ((TaxPaid + TaxCredit) > 0)
					? "Not Fully Paid"
					: IsTaxPaid
						? "Tax Paid"
						: "Unknown Status";

		public string PayerBusinessName
		{
			get
			{ 
				// Only null falls through to the caption; an empty BusinessName is returned as it
				// is.
				if(BusinessName != null)
					return BusinessName;

				// Matching is exact and case-sensitive, and any other definition, including null,
				// yields Unknown Status.
				switch (IncomeSourceDefinition)
				{
					case "Employment": return "In Employment (Not Applicable)";
					case "Self Employment": return "Self Employed (Not Provided)";
					case "Pension": return "Pensioner (Not Applicable)";
					case "Student": return "Student (Not Applicable)";
					default: return "Unknown Status";
				}
			}
		}
	}
}
