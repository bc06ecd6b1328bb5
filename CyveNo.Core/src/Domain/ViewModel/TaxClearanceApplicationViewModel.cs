/*
 * An application as listed for review: applicant, period, requester, approval details and issued
 * number.
 */
using System; 

using CyveNo.Core.Extensions;

using GalriNo.Extensions;

namespace CyveNo.Core.Domain.ViewModel
{
	public class TaxClearanceApplicationViewModel
	{
		public long TccApplicationId { get; set; }
		public int MerchantId { get; set; }
		public string ApplicationNo { get; set; }
		public DateTime ApplicationDate { get; set; }
		public string TaxPayerReferenceNumber { get; set; }
		public int PeriodId { get; set; }
		public string PayerName { get; set; }
		public string PayerUtin { get; set; }
		public string RequestedBy { get; set; }
		public string ApprovedBy { get; set; }
		public string ApprovedComments { get; set; }
		public DateTime? ApprovedDate { get; set; }
		/// <summary>
		/// Nullable, so it has three states: true, false and null; ApprovedDate is likewise null
		/// until set.
		/// </summary>
		public bool? IsApproved { get; set; }
		public string TccNo { get; set; }
		public int TaxYear { get; set; }
	}
}
