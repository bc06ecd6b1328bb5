/*
 * Pairs a maker user id with a supervisor user id and holds one PlatformUser reference.
 */
namespace CyveNo.Data
{
    public partial class PlatformUserApprovalRelation
    {
        public long MakerUserId { get; set; }
        public long SupervisorUserId { get; set; }

        public virtual PlatformUser PlatformUser { get; set; }
    }
}
