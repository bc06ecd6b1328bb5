/*
 * A stored address: house number, two lines and city, the LGA by id, by name and through the LGA
 * navigation, the state by name, and geographic state and town ids.
 */
using System;

namespace CyveNo.Data
{
    public partial class Address
    {
        public long AddressId { get; set; }
        public string HouseNo { get; set; }
        public string AddressLine1 { get; set; }
        public string AddressLine2 { get; set; }
        public string City { get; set; }
        public Nullable<int> LgaId { get; set; }
        public string LgaName { get; set; }
        public string StateName { get; set; }
        public Nullable<int> GeostateId { get; set; }
        public Nullable<int> GeotownId { get; set; }

        public virtual LGA LGA { get; set; }
    }
}
