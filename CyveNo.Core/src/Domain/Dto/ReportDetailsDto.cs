/*
 * Report header details: merchant name and URL, IrsName, and the revenue office's id, name,
 * address and telephone.
 */
namespace CyveNo.Core.Domain.Dto
{
	public class ReportDetailsDto
	{
		public string MerchantName { get; set; }
		public string IrsName { get; set; }
		public string RevenueOfficeName { get; set; }
		public long RevenueOfficeId { get; set; }
		public string RevenueOfficeAddress { get; set; }
		public string RevenueOfficeTelephone { get; set; }
		public string MerchantUrl { get; set; }
	}
}
