/*
 * A contact person of a tax agent, tied to the agent by reference number; ContactPersonDto carries
 * the same fields.
 */
using System;

namespace CyveNo.Data
{
    public partial class ContactPerson
    {
        public long ContactId { get; set; }
        public string TaxAgentReferenceNumber { get; set; }
        public string ContactName { get; set; }
        public string Designation { get; set; }
        public string PhoneNo { get; set; }
        public string Email { get; set; }
    }
}
