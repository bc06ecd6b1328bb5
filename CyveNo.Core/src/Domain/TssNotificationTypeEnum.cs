/*
 * Notification kinds numbered 1 to 10, each with a Display name to show to users. The validation
 * and approval steps of one kind of return share a label, so the label alone cannot tell which
 * step a notification is at. The second block gives alternative names that reuse the first block's
 * values, so code may use either name and both store and compare as the same number.
 */
using GalriNo.Utilities;
using System.ComponentModel.DataAnnotations;

namespace CyveNo.Core.Domain
{
    public enum TssNotificationTypeEnum
    {
        [Display(Name = "Employer's Annual Returns")]
        AgentAnnualReturnsValidation = 1,

        [Display(Name = "Employer's Annual Returns")]
        AgentAnnualReturnsApproval,

        [Display(Name = "Personal Income Tax Returns")]
        PayerAnnualReturnsValidation,

        [Display(Name = "Personal Income Tax Returns")]
        PayerAnnualReturnsApproval,

        [Display(Name = "Tax Certificate Application")]
        TccApplicationChecker,

        [Display(Name = "Tax Certificate Approval")]
        TccApproval,

        [Display(Name= "Employer's Monthly Returns")]
        AgentMonthlyReturnsValidation,

        [Display(Name = "Employer's Monthly Returns")]
        AgentMonthlyReturnsApproval,

        [Display(Name = "Personal Income Tax Returns Assessment Objection")]
        PayerAnnualReturnsObjectionValidation,

        [Display(Name = "Personal Income Tax Returns Assessment Approval")]
        PayerAnnualReturnsObjectionApproval,

        /// <summary>
        /// Each alias equals its first-block member: these two are 1 and 2, the Tcc pair is 5 and
        /// 6, and the monthly pair is 7 and 8.
        /// </summary>
        [Display(Name = "Employer's Annual Returns")]
        AnnualReturnSubmittedForValidation = AgentAnnualReturnsValidation,
        [Display(Name = "Employer's Annual Returns")]
        AnnualReturnSubmittedForApproval = AgentAnnualReturnsApproval,
        [Display(Name = "Personal Income Tax Returns")]
        AssessmentSubmittedForArmdValidation = PayerAnnualReturnsValidation,
        /// <summary>
        /// AssessmentSubmittedForAhParValidation takes the value of PayerAnnualReturnsApproval,
        /// which is 4.
        /// </summary>
        [Display(Name = "Personal Income Tax Returns")]
        AssessmentSubmittedForAhParValidation = PayerAnnualReturnsApproval,
        [Display(Name = "Tax Certificate Application")]
        TccSubmittedForValidation = TccApplicationChecker,
        [Display(Name = "Tax Certificate Approval")]
        TccSubmittedForApproval = TccApproval,
        [Display(Name= "Employer's Monthly Returns")]
        MonthlyReturnSubmittedForValidation = AgentMonthlyReturnsValidation,
        [Display(Name = "Employer's Monthly Returns")]
        MonthlyReturnSubmittedForApproval = AgentMonthlyReturnsApproval,
        /// <summary>
        /// The objection aliases map to 9 and 10.
        /// </summary>
        [Display(Name = "Personal Income Tax Returns Assessment Objection")]
        AssessmentSubmittedForAgencyObjectionArmdValidation = PayerAnnualReturnsObjectionValidation,
        [Display(Name = "Personal Income Tax Returns Assessment Approval")]
        AssessmentSubmittedForAgencyObjectionAhParValidation = PayerAnnualReturnsObjectionApproval,
    }
}
