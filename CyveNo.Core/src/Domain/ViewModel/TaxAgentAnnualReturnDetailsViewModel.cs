/*
 * One employee's line in a tax agent's annual return, with income, deduction and tax figures and a
 * computed remark.
 */
using System; using System.Collections.Generic; using System.Linq; using CyveNo.Core.Extensions;
using GalriNo.Extensions;

namespace CyveNo.Core.Domain.ViewModel
{
	public class TaxAgentAnnualReturnDetailsViewModel
	{
		public long EmployeeReturnsId { get; set; }
		public string TaxAgentReferenceNumber { get; set; }
		public string TaxPayerReferenceNumber { get; set; }

		public string Surname { get; set; }
		public string Othernames { get; set; }
		public string PayerName { get; set; }

		public string StaffId { get; set; }
		public string Utin { get; set; }

		public int Months { get; set; }

		public decimal GrossIncome { get; set; }
		public decimal TotalDeductions { get; set; }
		public decimal Reliefs { get; set; }
		public decimal TaxDeducted { get; set; }
		public decimal TaxPayable { get; set; }
		public decimal? NetTax { get; set; }
		
		public int Year { get; set; }
		public int? PeriodId { get; set; }

		public int MonthId { get; set; }
		public string MonthName { get; set; }

		/// <summary>
		/// NetTax goes through ToDecimalOrDefault and RoundUp(0) before the sign test. Only a
		/// result below zero reads Under Deducted, so a positive result also reads Accurately
		/// Deducted.
		/// </summary>
		public string Remark =>
			NetTax.ToDecimalOrDefault().RoundUp(0) < 0 ? "Under Deducted" : "Accurately Deducted";
	}
}
