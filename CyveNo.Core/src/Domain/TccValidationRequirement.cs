/*
 * Six certificate validation requirement codes, 1 to 6, each with a Display label. Some labels
 * differ from their member names: ThreeYearsAssessment shows "Three (3) years assessments" and
 * PayerAddress shows "Address".
 */
using System.ComponentModel.DataAnnotations;
namespace CyveNo.Core.Domain
{
    public enum TccValidationRequirement
    {
        [Display(Name = "Telephone")]
        Telephone = 1,
        [Display(Name = "Photograph")]
        Photograph = 2,
        [Display(Name = "Three (3) years assessments")]
        ThreeYearsAssessment = 3,
        [Display(Name = "Pending Tax Liability")]
        PendingTaxLiability = 4,
        [Display(Name = "Address")]
        PayerAddress =5,
        [Display(Name = "Source of Income | Organization/Business Name")]
        IncomeSource = 6
    }
}
