/*
 * One agent's annual remittances for a year; AnnualItems starts null, unlike MonthItems in the
 * monthly counterpart.
 */
using System.Collections.Generic;

namespace CyveNo.Core.Domain.Dto
{
    public class TaxAgentAnnualRemittanceMasterDto
    {
        public string TaxAgentReferenceNumber { get; set; }
        public string AgentUtin { get; set; }
        public int Year { get; set; }
        public string CreatedBy { get; set; }
        public List<TaxAgentAnnualRemittanceItemDto> AnnualItems { get; set; }
    }
}
