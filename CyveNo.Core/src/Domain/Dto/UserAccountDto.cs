/*
 * Shapes user accounts for display and editing. UserAccountDto derives three read-only values from
 * stored fields: whether its user type may be edited, the type's display name, and a status label
 * built from the active and lockout flags. UserAccountViewModel holds the fields a user form sets,
 * with revenue office and access right id lists, and UserAccountAccessViewModel names one access
 * right with its category and optional parent id.
 */
using GalriNo.Extensions;
using System;
using System.Collections.Generic;

namespace CyveNo.Core.Domain.Dto
{
    public class UserAccountDto
    {
        public long UserId { get; set; }
        public int MerchantId { get; set; }
        public string UserFullname { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Username { get; set; }
        public string Email { get; set; }
        public string Telephone { get; set; }
        public bool LockoutEnabled { get; set; }
        public bool IsActive { get; set; }
        public bool IsSetPassword { get; set; }
        public DateTime? LastLoginDate { get; set; }
        public bool IsActivationRequired { get; set; }
        public int ActivationTypeId { get; set; }
        public int RoleId { get; set; }
        public UserType UserType { get; set; }
        /// <summary>
        /// Only the four merchant types listed give true; every other UserType gives false.
        /// </summary>
        public bool IsEditable => UserType.IsIn(UserType.MerchantUser, UserType.MerchantSupervisor, UserType.MerchantAuthorizer, UserType.MerchantReportUser);
        public IEnumerable<long> RevenueOffices { get; set; }
        public IEnumerable<int> AccessRightIds { get; set; }
        public string UserTypeName => UserType.ToDisplayName();
        /// <summary>
        /// Maps the two flags to four labels: active and unlocked gives Active, inactive and
        /// unlocked gives Inactive, active and locked gives Account Locked, and inactive and locked
        /// falls to the last branch. LockoutEnabled is read here as the locked flag, not as a
        /// setting.
        /// </summary>
        public string ActiveStatus
        {
            get
            {
                if (IsActive && !LockoutEnabled)
                {
                    return "Active";
                }
                if (!IsActive && !LockoutEnabled)
                {
                    return "Inactive";
                }
                else if (LockoutEnabled && IsActive)
                {
                    return "Account Locked";
                }
                else
                {
                    return "Inactive & Locked";
                }
            }
        }
    }

    public class UserAccountViewModel
    {
        public long UserId { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Telephone { get; set; }
        public int RoleId { get; set; }
        public List<long> RevenueOffices { get; set; }
        public List<int> AccessRight { get; set; }
        public int TransType { get; set; }
    }

    public class UserAccountAccessViewModel
    {
        public int Key { get; set; }
        public string Name { get; set; }
        public string CategoryName { get; set; }
        public int CategoryId { get; set; }
        public int? ParentId { get; set; }

    }
}
