/*
 * Request data for a tax certificate application: reference, period, comments and application id.
 */
namespace CyveNo.Core.Domain
{
	public class TaxCertificateApplicationDto
	{
		public string ReferenceNumber { get; set; }
		public int PeriodId { get; set; }
		public string Comments { get; set; }
		public long AppId { get; set; }
	}
}
