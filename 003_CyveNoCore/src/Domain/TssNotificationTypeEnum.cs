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
    }
}
