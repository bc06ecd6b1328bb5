/*
 * Shapes tax agent data at two levels of detail. TaxAgentViewModel carries the full registration
 * record: the revenue office, business class and type, registration channel and the address
 * referenced by AddressId, with each id paired with a display name. TaxAgentBasicInfoDto repeats
 * only the identity, contact and revenue office fields under the same names, so values can be
 * copied across by name.
 */
using System;

namespace CyveNo.Core.Domain.ViewModel
{
    public class TaxAgentViewModel
    {
        public string TaxAgentReferenceNumber { get; set; }
        public string TaxAgentName { get; set; }
        public string TaxAgentUtin { get; set; }
        public DateTime? RegistrationDate { get; set; }
        public string RegistrationNo { get; set; }
        public string OfficeLandLine { get; set; }
        public string PhoneNo { get; set; }
        public string Email { get; set; }
        public string AgentTypeCode { get; set; }
        public int MerchantId { get; set; }
        public bool IsActive { get; set; }
        /// <summary>
        /// This is the text form of IsActive. Nothing here derives one from the other, so callers
        /// must set both to keep them in step.
        /// </summary>
        public string IsActiveStatus { get; set; }
        public string JtbUtin { get; set; }
        public long? RevenueOfficeId { get; set; }
        public string RevenueOfficeCode { get; set; }
        public string RevenueOfficeName { get; set; }
        public string RegMode { get; set; }
        public string RegChannelName { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedDate { get; set; }
        public int? BusinessClassId { get; set; }
        public string BusinessClassName { get; set; }
        public int? BusinessTypeId { get; set; }
        public string BusinessTypeName { get; set; }
        public long AddressId { get; set; }
        public string OrganisationAddress { get; set; }
    }

    public class TaxAgentBasicInfoDto
    {
        public string TaxAgentReferenceNumber { get; set; }
        public string TaxAgentName { get; set; }
        public string TaxAgentUtin { get; set; }
        public DateTime? RegistrationDate { get; set; }
        public string RegistrationNo { get; set; }
        public string PhoneNo { get; set; }
        public string OfficeLandLine { get; set; }
        public string Email { get; set; }
        public long? RevenueOfficeId { get; set; }
        public string RevenueOfficeName { get; set; }
    }
}
