/*
 * One fiscal period: id, start and end, month count, tax year, display name, creation date, and
 * default, open and active flags.
 */
using System;

namespace CyveNo.Core.Domain.Dto
{
	public class FiscalPeriodDto
	{
		/// <summary>
		/// Months and TaxYear are stored values, not derived from StartPeriod and EndPeriod, so all
		/// of them must be kept consistent when any one changes.
		/// </summary>
		public int PeriodID { get; set; }
		/// <summary>
		/// StartPeriod
		/// </summary>
		public DateTime StartPeriod { get; set; }
		/// <summary>
		/// EndPeriod
		/// </summary>
		public DateTime EndPeriod { get; set; }
		/// <summary>
		/// Months
		/// </summary>
		public int Months { get; set; }
		/// <summary>
		/// IsDefault
		/// </summary>
		public bool IsDefault { get; set; }
		/// <summary>
		/// IsOpen
		/// </summary>
		public bool IsOpen { get; set; }
		/// <summary>
		/// IsActive
		/// </summary>
		public bool IsActive { get; set; }
		/// <summary>
		/// TaxYear
		/// </summary>
		public int TaxYear { get; set; }
		/// <summary>
		/// PeriodName
		/// </summary>
		public string PeriodName { get; set; }
		/// <summary>
		/// DateCreated
		/// </summary>
		public DateTime DateCreated { get; set; }
	}
}
