/*
 * Payer search filter: the revenue office list from BaseInput plus Utin, user type, self-service
 * and reference criteria.
 */
namespace CyveNo.Core.Domain.Dto
{
	public class PayerSearchInput:BaseInput
	{
        /// <summary>
        /// PayerWithUtinOnly
        /// </summary>
        public bool PayerWithUtinOnly { get; set; }
		public string PayerUtin { get; set; }
		public UserType UserType { get; set; }
		public bool IsSelfServiceUser { get; set; }
		public string ReferenceNumber { get; set; }
	}
}
