/*
 * An LGA row with a code and name, tied to a required state and an optional zone id that has no
 * reference property here. It holds the addresses that point to it.
 */
using System.Collections.Generic;

namespace CyveNo.Data
{
    public partial class LGA
    {
        public LGA()
        {
            Addresses = new HashSet<Address>();
        }

        public int LgaId { get; set; }
        public string LgaCode { get; set; }
        public string LgaName { get; set; }
        public int StateId { get; set; }
        public int? ZoneID { get; set; }

        public virtual ICollection<Address> Addresses { get; set; }
        public virtual State State { get; set; }
    }
}
