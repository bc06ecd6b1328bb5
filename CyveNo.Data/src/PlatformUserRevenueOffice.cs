/*
 * Links a platform user to a revenue office by id, with navigation properties to both records.
 */
namespace CyveNo.Data
{
    public partial class PlatformUserRevenueOffice
    {
        public long UserRevenueOfficeId { get; set; }
        public long UserId { get; set; }
        public long RevenueOfficeId { get; set; }

        public virtual RevenueOffice RevenueOffice { get; set; }
        public virtual PlatformUser PlatformUser { get; set; }
    }
}
