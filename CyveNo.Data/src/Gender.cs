/*
 * Lookup row pairing a gender id with its text, holding the tax payers that point to it through
 * their nullable GenderId.
 */
using System.Collections.Generic;

namespace CyveNo.Data
{
    public partial class Gender
    {
        public Gender()
        {
            TaxPayers = new HashSet<TaxPayer>();
        }

        public int GenderId { get; set; }
        public string GenderType { get; set; }

        public virtual ICollection<TaxPayer> TaxPayers { get; set; }
    }
}
