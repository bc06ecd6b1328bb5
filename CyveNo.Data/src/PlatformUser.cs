/*
 * Holds a platform user account under a merchant: names, login name, password hash, contact data,
 * lockout and activation state, and a role. Its collections link the user to assessment approval,
 * detail and objection rows, employee returns approvals, TCC approval details, menus, revenue
 * offices and user relations. UserFullname builds a display name from the stored first and last
 * names.
 */
using GalriNo.Extensions;
using System;
using System.Collections.Generic;

namespace CyveNo.Data
{
	public partial class PlatformUser
	{
		/// <summary>
		/// This is computed on each read and has no setter. Null parts concatenate as empty
		/// strings: "ada" with "obi" passes "ada obi" to ToTitleCase, while a null FirstName with
		/// LastName "obi" passes " obi" with a leading space.
		/// </summary>
		public string UserFullname => (FirstName + " " + LastName).ToTitleCase();

		/// <summary>
		/// Every collection starts as an empty set. Merchant, PlatformRole and UserActivationType
		/// are single references and are left null until assigned.
		/// </summary>
		public PlatformUser()
		{
			AssessmentApprovalDetails = new HashSet<AssessmentApprovalDetail>();
			AssessmentDetails = new HashSet<AssessmentDetail>();
			AssessmentObjectionDetails = new HashSet<AssessmentObjectionDetail>();
			PlatformAppUserMenus = new HashSet<PlatformAppUserMenu>();
			PlatformUserApprovalRelations = new HashSet<PlatformUserApprovalRelation>();
			EmployeeReturnsApprovals = new HashSet<EmployeeReturnsApproval>();
			PlatformUserRelations = new HashSet<PlatformUserRelation>();
			PlatformUserRevenueOffices = new HashSet<PlatformUserRevenueOffice>();
			TccApprovalDetails = new HashSet<TccApprovalDetail>();
		}

		public long UserId { get; set; }
		public int MerchantId { get; set; }
		public string FirstName { get; set; }
		public string LastName { get; set; }
		public string Username { get; set; }
		public string PasswordHash { get; set; }
		public string Email { get; set; }
		public string Telephone { get; set; }
		/// <summary>
		/// LockoutEnabled, AccessFailedCount and LockoutDate are stored independently. This class
		/// does not increment the count or set the date.
		/// </summary>
		public bool LockoutEnabled { get; set; }
		public int AccessFailedCount { get; set; }
		public DateTime? LockoutDate { get; set; }
		public bool IsActive { get; set; }
		public bool IsSetPassword { get; set; }
		public DateTime? LastLoginDate { get; set; }
		public DateTime CreatedDate { get; set; }
		public string CreatedBy { get; set; }
		public bool IsActivationRequired { get; set; }
		/// <summary>
		/// ActivationTypeId and RoleId are non-nullable, so they read as 0 until assigned. Setting
		/// them does not update the UserActivationType or PlatformRole references.
		/// </summary>
		public int ActivationTypeId { get; set; }
		public int RoleId { get; set; }


		public virtual ICollection<AssessmentApprovalDetail> AssessmentApprovalDetails { get; set; }
		public virtual ICollection<AssessmentDetail> AssessmentDetails { get; set; }
		public virtual ICollection<AssessmentObjectionDetail> AssessmentObjectionDetails { get; set; }
		public virtual Merchant Merchant { get; set; }
		public virtual ICollection<PlatformAppUserMenu> PlatformAppUserMenus { get; set; }
		public virtual PlatformRole PlatformRole { get; set; }
		public virtual ICollection<PlatformUserApprovalRelation> PlatformUserApprovalRelations { get; set; }
		public virtual ICollection<EmployeeReturnsApproval> EmployeeReturnsApprovals { get; set; }
		public virtual ICollection<PlatformUserRelation> PlatformUserRelations { get; set; }
		public virtual ICollection<PlatformUserRevenueOffice> PlatformUserRevenueOffices { get; set; }
		public virtual ICollection<TccApprovalDetail> TccApprovalDetails { get; set; }
		public virtual UserActivationType UserActivationType { get; set; }
	}
}
