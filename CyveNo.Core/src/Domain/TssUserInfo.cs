/*
 * Profile of a user: identity, contact details, picture and profile links, user type, optional
 * payer type, merchant code and revenue office. PayerType is nullable, so users without one leave
 * it null.
 */
using CyveNo.Core.Extensions;

namespace CyveNo.Core.Domain
{
    public class TssUserInfo
	{
		public long UserId { get; set; }
		public string Username { get; set; }
		public string Fullname { get; set; }
		public string EmailAddress { get; set; }
		public string ProfilePicture { get; set; }
		public string UserTin { get; set; }
		public string ReferenceNumber { get; set; }
		public string ProfileUrl { get; set; }
		public UserType UserType { get; set; }
		public PayerType? PayerType { get; set; }
		public string MerchantCode { get; set; }
		public bool IsSelfServiceUser { get; set; }
		public string RevenueOffice { get; set; }
		public long RevenueOfficeId { get; set; }
		public int SelfServiceRoleId { get; set; }
	}
}
