/*
 * Assigns one menu item to one platform user, with its own int id.
 */
namespace CyveNo.Data
{
    public partial class PlatformAppUserMenu
    {
        public int UserMenuId { get; set; }
        public long UserId { get; set; }
        public int MenuItemId { get; set; }

        public virtual PlatformAppMenuItem PlatformAppMenuItem { get; set; }
        public virtual PlatformUser PlatformUser { get; set; }
    }
}
