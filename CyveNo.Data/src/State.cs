/*
 * Holds a state's id, code and name, and collects its LGAs and tax payers, both started empty by
 * the constructor.
 */
using System.Collections.Generic;

namespace CyveNo.Data
{
    public partial class State
    {
        public State()
        {
            this.LGAs = new HashSet<LGA>();
            this.TaxPayers = new HashSet<TaxPayer>();
        }

        public int StateId { get; set; }
        public string StateCode { get; set; }
        public string StateName { get; set; }

        public virtual ICollection<LGA> LGAs { get; set; }
        public virtual ICollection<TaxPayer> TaxPayers { get; set; }
    }
}
