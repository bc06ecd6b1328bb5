/*
 * Groups menu items under a named category with an active flag; the constructor starts the item
 * collection empty.
 */
using System.Collections.Generic;

namespace CyveNo.Data
{
    public partial class PlatformAppMenuCategory
    {
        public PlatformAppMenuCategory()
        {
            this.PlatformAppMenuItems = new HashSet<PlatformAppMenuItem>();
        }

        public int MenuCategoryId { get; set; }
        public string MenuCategoryName { get; set; }
        public bool IsActive { get; set; }

        public virtual ICollection<PlatformAppMenuItem> PlatformAppMenuItems { get; set; }
    }
}
