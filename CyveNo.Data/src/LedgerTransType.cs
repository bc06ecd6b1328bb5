/*
 * Names a ledger transaction type and collects the general ledger and tax agent ledger rows that
 * carry its LedgerTransTypeId. Both sets start empty in the constructor.
 */
using System.Collections.Generic;

namespace CyveNo.Data
{
    public partial class LedgerTransType
    {
        public LedgerTransType()
        {
            GeneralLedgers = new HashSet<GeneralLedger>();
            TaxAgentLedgers = new HashSet<TaxAgentLedger>();
        }

        public int LedgerTransTypeId { get; set; }
        public string LegderTransTypeNaame { get; set; }

        public virtual ICollection<GeneralLedger> GeneralLedgers { get; set; }
        public virtual ICollection<TaxAgentLedger> TaxAgentLedgers { get; set; }
    }
}
