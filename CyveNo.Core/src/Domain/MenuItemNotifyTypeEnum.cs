/*
 * Notification kinds. Null is 0 with a null Display name, while Update shows the short label
 * "Upd".
 */
using System.ComponentModel.DataAnnotations;
namespace CyveNo.Core.Domain
{
    public enum MenuItemNotifyTypeEnum
    {
        [Display(Name = null)]
        Null = 0,
        [Display(Name = "New")]
        New = 1,
        [Display(Name = "Upd")]
        Update = 2,
    }
}
