/*
 * Names a tax agent type by a string code and collects its tax agents, starting empty.
 */
using System.Collections.Generic;

namespace CyveNo.Data
{
    public partial class TaxAgentType
    {
        public TaxAgentType()
        {
            this.TaxAgents = new HashSet<TaxAgent>();
        }

        public string AgentTypeCode { get; set; }
        public string AgentTypeName { get; set; }

        public virtual ICollection<TaxAgent> TaxAgents { get; set; }
    }
}
