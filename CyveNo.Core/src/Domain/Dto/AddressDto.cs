/*
 * An address as the Address record holds it: house number, two lines, city, LGA and state.
 */
namespace CyveNo.Core.Domain.Dto
{
    public class AddressDto
    {
        public long AddressId { get; set; }
        public string HouseNo { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string City { get; set; }
        public int? LgaId { get; set; }
        public string LgaName { get; set; }
        public string StateName { get; set; }
    }
}
