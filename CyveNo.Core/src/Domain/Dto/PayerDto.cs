/*
 * Taxpayer shape: identity and contact details, gender and marital status, employer, links to a
 * tax agent, merchant and revenue office, audit fields, and a nested AddressDto alongside an
 * AddressId and a flat PostalAddress string.
 */
using System;

namespace CyveNo.Core.Domain.Dto
{
    public class PayerDto
    {

        /// <summary>
        /// The PayerType enum and the int TaxPayerTypeId are separate members, and nothing here
        /// keeps them in agreement.
        /// </summary>
        public PayerType PayerType { get; set; }
        public string TaxPayerReferenceNumber { get; set; }
        public string PayerUtin { get; set; }
        public string CourtesyTitle { get; set; }
        public string LastName { get; set; }
        public string FirstName { get; set; }
        public string Othernames { get; set; }
        public DateTime? DateOfBirth { get; set; }
        public string PhoneNo { get; set; }
        public string Email { get; set; }
        /// <summary>
        /// Non-nullable, so a missing gender or marital status reads as 0 rather than null.
        /// </summary>
        public int GenderId { get; set; }
        public string GenderText { get; set; }
        public int MaritalStatusId { get; set; }
        public string CountryCode { get; set; }
        public string Occupation { get; set; }
        public long AddressId { get; set; }
        public string PostalAddress { get; set; }
        public string JtbUtin { get; set; }
        public string TaxAgentReferenceNumber { get; set; }
        public int MerchantId { get; set; }
        public long? RevenueOfficeId { get; set; }
        public string RevenueOfficeText { get; set; }
        public string RevenueOfficeCode { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedDate { get; set; }
        public bool IsActive { get; set; }
        public bool IsRegConfirmed { get; set; }
        public string RegMode { get; set; }
        public int TaxPayerTypeId { get; set; }
        public string EmployerName { get; set; }
        public string EmployerAddress { get; set; }
        public int? StateOfOrigin { get; set; }
        public int? BusinessTypeId { get; set; }
        /// <summary>
        /// Starts null, since nothing here creates it.
        /// </summary>
        public AddressDto PayerAddress { get; set; }
        public string PhotographFileName { get; set; }

    }
}
