/*
 * Indexes three assessment years, 1 to 3. Each Display name matches its member name exactly.
 */
using System.ComponentModel.DataAnnotations;
namespace CyveNo.Core.Domain
{
    public enum AssessYearIndexEnum
    {
        [Display(Name = "Year1")]
        Year1 = 1,
        [Display(Name = "Year2")]
        Year2 = 2,
        [Display(Name = "Year3")]
        Year3 = 3
    }
}
