/*
 * A user's merchant, contact and office settings. Two computed flags classify the user by
 * UserType.
 */
using System; 
using System.Collections.Generic; 

using GalriNo.Extensions;

namespace CyveNo.Core.Domain
{
	public class UserSettings
	{
		public UserSettings()
		{
			// Only RevenueOffices is pre-created, as an empty list.
			RevenueOffices = new List<long>();
		}

		public int MerchantId { get; set; }
		public string MerchantCode { get; set; }
		public string MerchantName { get; set; }
		public long UserId { get; set; }
		public string Username { get; set; }
		public string Fullname { get; set; }
		public string EmailAddress { get; set; }
		public string PhoneNo { get; set; }
		public UserType UserType { get; set; }
		public string MerchantLogo { get; set; }
		public string ReferenceNumber { get; set; }
		public string UserPicUrl { get; set; }
		public string UserTin { get; set; }
		public PayerType? PayerType { get; set; }
		public string RevenueOfficeName { get; set; }
		public long RevenueOfficeId { get; set; }
		public DateTime CreatedDate { get; set; }
		public List<long> RevenueOffices { get; set; }

		/// <summary>
		/// True for SelfServicePayer or SelfServiceAgent. It is computed from UserType, so unlike a
		/// stored flag it cannot disagree with it.
		/// </summary>
		public bool IsSelfServiceUser
			=> UserType.IsIn(Domain.UserType.SelfServicePayer, Domain.UserType.SelfServiceAgent);

		/// <summary>
		/// True for any of the four merchant types. Since UserType holds one value and the two sets
		/// share no member, a user is never both self-service and merchant here.
		/// </summary>
		public bool IsMerchantRole
			=> UserType.IsIn(Domain.UserType.MerchantAdmin, Domain.UserType.MerchantReportUser, Domain.UserType.MerchantSupervisor,
				Domain.UserType.MerchantUser);
	}
}
