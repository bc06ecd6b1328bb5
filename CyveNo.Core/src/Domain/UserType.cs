/*
 * User roles numbered 1 to 13, each with a Display label. Roles up to PlatformAdmin take implicit
 * sequential values from 1 to 7, so inserting a member among them would shift every later implicit
 * value. The roles after them are pinned explicitly. Alias names carry the same value and label as
 * the member they copy, so they compare equal to it.
 */
using GalriNo.Utilities;
using System.ComponentModel.DataAnnotations;

namespace CyveNo.Core.Domain
{
    /// <summary>
    /// Type of User.
    /// </summary>
    public enum UserType
    {
        /// <summary>
        /// Merchant User - Maker
        /// </summary>
        [Display(Name = "Merchant Maker")]
        MerchantUser = 1,

        /// <summary>
        /// Merchant Supervisor Checker
        /// </summary>
        [Display(Name = "Merchant Checker")]
        MerchantSupervisor,

        /// <summary>
        /// Merchant Report User
        /// </summary>
        [Display(Name = "Merchant Report User")]
        MerchantReportUser,

        /// <summary>
        /// Merchant Admin
        /// </summary>
        [Display(Name = "Merchant Admin")]
        MerchantAdmin,

        /// <summary>
        /// Merchant Payer
        /// </summary>
        [Display(Name = "Merchant Payer")]
        SelfServicePayer,

        /// <summary>
        /// Merchant Agent
        /// </summary>
        [Display(Name = "Merchant Agent")]
        SelfServiceAgent,

        /// <summary>
        /// Platform Administrator
        /// </summary>
        [Display(Name = "Platform Admin")]
        PlatformAdmin,

        /// <summary>
        /// Explicit 8 comes right after PlatformAdmin (7), so it clashes with no other role.
        /// </summary>
        [Display(Name = "Merchant Authorizer")]
        MerchantAuthorizer = 8,

        /// <summary>
        /// Aliases: Admin is 4; Payer, TaxPayer and Taxpayer are 5 (the last two differ only in
        /// case, which C# allows); Agent and TaxAgent are 6; TssAdmin and SuperAdmin are 7.
        /// </summary>
        [Display(Name = "Merchant Admin")]
        Admin = MerchantAdmin,
        [Display(Name = "Merchant Payer")]
        Payer = SelfServicePayer,
        [Display(Name = "Merchant Payer")]
        TaxPayer = SelfServicePayer,
        [Display(Name = "Merchant Payer")]
        Taxpayer = SelfServicePayer,
        [Display(Name = "Merchant Agent")]
        Agent = SelfServiceAgent,
        [Display(Name = "Merchant Agent")]
        TaxAgent = SelfServiceAgent,
        [Display(Name = "Platform Admin")]
        TssAdmin = PlatformAdmin,
        [Display(Name = "Platform Admin")]
        SuperAdmin = PlatformAdmin,
        /// <summary>
        /// Distinct roles resume at 9 after the alias block.
        /// </summary>
        [Display(Name = "HQ Staff")]
        HQStaff = 9,
        [Display(Name = "Maintainer")]
        Maintainer = 10,
        [Display(Name = "Tax Consultant")]
        TaxConsultant = 11,
        [Display(Name = "CTC Manager")]
        CTCManager = 12,
        [Display(Name = "System Owner")]
        SystemOwner = 13
    }
}
