/*
 * Flat registration record of one tax agent organisation: reference number, Tin and JtbTin,
 * registration number and date, phone lines and email, business ownership, type and class as
 * id-plus-name pairs, one contact person's details inline, address with LGA, state and country,
 * and channel, merchant and revenue office.
 */
using System;

namespace CyveNo.Core.Domain.Dto
{
    public class RegistrationPullResponseAgent
    {
        
        public string TaxAgentReferenceNumber { get; set; }
        public string OrganizationName { get; set; }
        public string BranchName { get; set; }
        public string TaxAgentTIN { get; set; }
        public string RegistrationNumber { get; set; }
        public DateTime? RegistrationDate { get; set; }
        public string MerchantCode { get; set; }
        public string LandLine { get; set; }
        public string MobileLine { get; set; }
        public string Email { get; set; }
        public DateTime? Datecreated { get; set; }
        public int? BusinessOwnshipID { get; set; }
        public string BusinessOwnshipName { get; set; }
        public int? BusinessTypeID { get; set; }
        /// <summary>
        /// BusinessClassId is a string, while BusinessOwnshipID and BusinessTypeID are nullable
        /// ints, so each of the three ids needs its own mapping.
        /// </summary>
        public string BusinessClassId { get; set; }
        public string BusinessClassName { get; set; }
        public string BusinessTypeName { get; set; }
        /// <summary>
        /// Name through AltPhone hold a single contact person inline, whereas AgentDto keeps a
        /// ContactPersons list.
        /// </summary>
        public string Name { get; set; }
        public string Designation { get; set; }
        public string CPEmail { get; set; }
        public string Phone { get; set; }
        public string AltPhone { get; set; }
        public string Address1 { get; set; }
        public string Address2 { get; set; }
        public string City { get; set; }
        public int? LgaID { get; set; }
        public string LgaName { get; set; }
        public string StateName { get; set; }
        public string StateCode { get; set; }
        public string CountryName { get; set; }
        public string Capital { get; set; }
        public string CountryCode { get; set; }

        public string ChannelCode { get; set; }
        public string ChannelName { get; set; }
        public long? RevenueOfficeId { get; set; }
        public string JtbTin { get; set; }
        public string RegMode { get; set; }
        public bool IsActive { get; set; }

        /// <summary>
        /// The agent as an individual consultant: names, bank account, birth, residence, national
        /// identity and practising licence, with the business registration.
        /// </summary>
        public string TaxAgentName { get; set; }
        public string TaxAgentAccountNumber { get; set; }
        public string TaxAgentBankCode { get; set; }
        public string TaxAgentCourtesyTitle { get; set; }
        public string TaxAgentLastName { get; set; }
        public string TaxAgentFirstName { get; set; }
        public string TaxAgentOtherNames { get; set; }
        public int? TaxAgentGenderID { get; set; }
        public DateTime? TaxAgentDateofBirth { get; set; }
        public string TaxAgentEmail { get; set; }
        public string TaxAgentPhoneNo { get; set; }
        public string TaxAgentResidentialAddress { get; set; }
        public int? TaxAgentResidentialCityID { get; set; }
        public int? TaxAgentResidentialLGAID { get; set; }
        public int? TaxAgentResidentialStateID { get; set; }
        public string TaxAgentJTB_TIN { get; set; }
        public string TaxAgentNationalIdentityNumber { get; set; }
        public string TaxAgentLicenceNo { get; set; }
        public DateTime? LicenceIssueDate { get; set; }
        public DateTime? LicenceExpirtyDate { get; set; }
        public string BusinessRegistrationNo { get; set; }
        public DateTime? BusinessRegistrationDate { get; set; }
        public string BusinessType { get; set; }
    }
}
