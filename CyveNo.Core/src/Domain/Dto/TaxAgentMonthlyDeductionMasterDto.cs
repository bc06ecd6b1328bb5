/*
 * One tax agent's monthly deductions for a year, identified by reference number and Utin; the
 * constructor starts MonthItems empty so items can be added directly.
 */
using System.Collections.Generic;

namespace CyveNo.Core.Domain.Dto
{
    public class TaxAgentMonthlyDeductionMasterDto
    {
        public TaxAgentMonthlyDeductionMasterDto()
        {
            MonthItems = new List<TaxAgentMonthlyDeductionItemDto>();
        }
        public string TaxAgentReferenceNumber { get; set; }
        public string AgentUtin { get; set; }
        public int Year { get; set; }
        public string CreatedBy { get; set; }
        public List<TaxAgentMonthlyDeductionItemDto> MonthItems { get; set; }
    }
}
