/*
 * Names a role and gathers its users and menu items, both empty at construction;
 * PlatformAppMenuItem holds a matching PlatformRoles collection.
 */
using System.Collections.Generic;

namespace CyveNo.Data
{
    public partial class PlatformRole
    {
        public PlatformRole()
        {
            this.PlatformUsers = new HashSet<PlatformUser>();
            this.PlatformAppMenuItems = new HashSet<PlatformAppMenuItem>();
        }

        public int RoleId { get; set; }
        public string RoleName { get; set; }

        public virtual ICollection<PlatformUser> PlatformUsers { get; set; }
        public virtual ICollection<PlatformAppMenuItem> PlatformAppMenuItems { get; set; }
    }
}
