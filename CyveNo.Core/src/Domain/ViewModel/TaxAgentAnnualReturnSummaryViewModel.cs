/*
 * Totals for a tax agent's annual return batch, with net deduction and remittance figures and a
 * caption for each.
 */
using System; using System.Collections.Generic; using System.Linq; using CyveNo.Core.Extensions;

namespace CyveNo.Core.Domain.ViewModel
{
	public class TaxAgentAnnualReturnSummaryViewModel
	{
		public int MerchantId { get; set; }
		public string TaxAgentReferenceNumber { get; set; }
		public string BatchId { get; set; }
		public string CreatedBy { get; set; }
		public string TaxAgentUtin { get; set; }
		public string TaxAgentName { get; set; }
		public int PeriodId { get; set; }
		public int Year { get; set; }
		public long AgentRevenueOfficeId { get; set; }
		public int RecordCount { get; set; }

		public decimal GrossIncome { get; set; }
		public decimal TotalDeductions { get; set; }
		public decimal Reliefs { get; set; }
		public decimal TaxDeducted { get; set; }
		public decimal TaxPayable { get; set; }
		public decimal TaxRemitted { get; set; }

		public DateTime? CreatedDate { get; set; }

		public int MonthId { get; set; }
		public string MonthName { get; set; }

		/// <summary>
		/// Deducted minus payable: 900 deducted against 1000 payable gives -100, which reads Under
		/// Deduction.
		/// </summary>
		public decimal NetDeduction => (TaxDeducted - TaxPayable);
		/// <summary>
		/// Remitted minus deducted: 950 remitted after 900 deducted gives 50, which reads Over
		/// Remittance.
		/// </summary>
		public decimal NetRemittance => TaxRemitted - TaxDeducted;

		/// <summary>
		/// Exact decimal comparison with no rounding, so a difference of 0.01 already counts as
		/// over or under.
		/// </summary>
		public string NetDeductionCaption
			=> NetDeduction == 0
				? "Accurate Deduction"
				: NetDeduction > 0
					? "Over Deduction"
					: "Under Deduction";

		public string NetRemittanceCaption
			=> NetRemittance == 0
				? "Accurate Remittance"
				: NetRemittance > 0
					? "Over Remittance"
					: "Under Remittance";
	}
}
