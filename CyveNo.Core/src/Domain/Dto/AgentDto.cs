/*
 * Tax agent shape: identity, registration, contact and business type details, revenue office,
 * audit fields, a nested AddressDto and a list of ContactPersonDto entries.
 */
using System;
using System.Collections.Generic;

namespace CyveNo.Core.Domain.Dto
{
    public class AgentDto
    {
        /// <summary>
        /// Creates an empty ContactPersons list so callers can add to it or enumerate it without a
        /// null check; AgentAddress stays null.
        /// </summary>
        public AgentDto()
        {
            ContactPersons = new List<ContactPersonDto>();
        }

        public long TaxAgentId { get; set; }
        public string TaxAgentReferenceNumber { get; set; }
        public string TaxAgentName { get; set; }
        public string TaxAgentUtin { get; set; }
        public DateTime? RegistrationDate { get; set; }
        public string RegistrationNo { get; set; }
        public string PhoneNo { get; set; }
        public string OfficeLandLine { get; set; }
        public string Email { get; set; }
        public string JtbUtin { get; set; }
        public long AddressId { get; set; }
        public int MerchantId { get; set; }
        public bool IsActive { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedDate { get; set; }
        public int? BusinessTypeId { get; set; }
        public string BusinessTypeText { get; set; }

        public long? RevenueOfficeId { get; set; }
        public string RevenueOfficeText { get; set; }
        public string RevenueOfficeCode { get; set; }
        public string RegMode { get; set; }

        public AddressDto AgentAddress { get; set; }
        /// <summary>
        /// Settable, so an assignment or an explicit JSON null can still leave it null.
        /// </summary>
        public List<ContactPersonDto> ContactPersons { get; set; }
    }
}
