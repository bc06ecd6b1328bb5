/*
 * Ties a revenue office to an optional state, with the State navigation.
 */
using System;

namespace CyveNo.Data
{
    public partial class TaxPayerOffice
    {
        public long RevenueOfficeId { get; set; }
        public Nullable<int> StateId { get; set; }

        public virtual State State { get; set; }
    }
}
