/*
 * Lookup row pairing a marital status id with its text, holding the tax payers that point to it
 * through their nullable MaritalStatusId.
 */
using System.Collections.Generic;

namespace CyveNo.Data
{
    public partial class MaritalStatu
    {
        public MaritalStatu()
        {
            TaxPayers = new HashSet<TaxPayer>();
        }

        public int MaritalStatusId { get; set; }
        public string MaritalStatusType { get; set; }

        public virtual ICollection<TaxPayer> TaxPayers { get; set; }
    }
}
