/*
 * Short payer record: reference number, Utin, name, revenue office and creator.
 */
namespace CyveNo.Core.Domain.ViewModel
{
	public class PayerSummaryDetail
	{
		public string TaxPayerReferenceNumber { get; set; }
		public string PayerUtin { get; set; }
		public string PayerName { get; set; }
		public long RevenueOfficeId { get; set; }
		public string RevenueOfficeName { get; set; }
		public string CreatedBy { get; set; }
	}
}
