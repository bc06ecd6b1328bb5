/*
 * A tax agent (organisation) as the registration service sends it: identity, registration,
 * phone lines and email, business class, revenue office and a flat address.
 */
using System;

namespace CyveNo.Core.Domain.ViewModel
{
    public class TaxAgentDto
    {
        public string TaxAgentReferenceNumber { get; set; }
        public string TaxAgentUtin { get; set; }
        public string OrganizationName { get; set; }
        public string RegistrationNumber { get; set; }
        public DateTime? RegistrationDate { get; set; }
        public string MobileLine { get; set; }
        public string LandLine { get; set; }
        public string Email { get; set; }
        public string JtbUtin { get; set; }
        public int? BusinessClassId { get; set; }
        public int? BusinessSubClassId { get; set; }
        public long? RevenueOfficeId { get; set; }
        public bool IsActive { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public int? LgaId { get; set; }
        public string LgaName { get; set; }
        public string StateName { get; set; }
    }
}
