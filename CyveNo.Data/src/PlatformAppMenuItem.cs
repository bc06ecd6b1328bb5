/*
 * Describes one menu entry with its category, caption, URL, order, icon class and filters, linked
 * to roles, user menu rows and other menu items.
 */
using System.Collections.Generic;

namespace CyveNo.Data
{
    public partial class PlatformAppMenuItem
    {
        /// <summary>
        /// Starts all three collections empty so items, user menus and roles can be added without a
        /// null check.
        /// </summary>
        public PlatformAppMenuItem()
        {
            this.PlatformAppMenuItem1 = new HashSet<PlatformAppMenuItem>();
            this.PlatformAppUserMenus = new HashSet<PlatformAppUserMenu>();
            this.PlatformRoles = new HashSet<PlatformRole>();
        }

        public int MenuItemId { get; set; }
        public int MenuCategoryId { get; set; }
        public string Caption { get; set; }
        public string Url { get; set; }
        public bool IsActive { get; set; }
        public int Order { get; set; }
        public string ImgClass { get; set; }
        /// <summary>
        /// IsParent and ParentMenuItemId are independent here; nothing checks that they agree.
        /// </summary>
        public bool IsParent { get; set; }
        public int? ParentMenuItemId { get; set; }
        public int ItemNotifyType { get; set; }
        public int? MenuItemFilter { get; set; }
        public int? MenuItemFilterId { get; set; }

        public virtual PlatformAppMenuCategory PlatformAppMenuCategory { get; set; }
        /// <summary>
        /// The type refers to itself twice: through the collection PlatformAppMenuItem1 and through
        /// the single reference PlatformAppMenuItem2.
        /// </summary>
        public virtual ICollection<PlatformAppMenuItem> PlatformAppMenuItem1 { get; set; }
        public virtual PlatformAppMenuItem PlatformAppMenuItem2 { get; set; }
        public virtual ICollection<PlatformAppUserMenu> PlatformAppUserMenus { get; set; }
        public virtual ICollection<PlatformRole> PlatformRoles { get; set; }
    }
}
