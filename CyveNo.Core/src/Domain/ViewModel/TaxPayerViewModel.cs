/*
 * Shapes taxpayer data for different views: a full record, a basic identity and contact subset,
 * and a details form that extends the subset with agent, photograph and creation date. The full
 * record and the details form both derive the payer type from whether a tax agent reference is
 * present, and neither stores it. Two small types pair a payer UTIN with a revenue office id and
 * carry a single named field edit.
 */
using System;

namespace CyveNo.Core.Domain.ViewModel
{
    public class TaxPayerViewModel
    {
        public long TaxPayerId { get; set; }
        public int MerchantId { get; set; }
        public string TaxPayerReferenceNumber { get; set; }
        public string PayerUtin { get; set; }
        public string CourtesyTitle { get; set; }
        public string LastName { get; set; }
        public string FirstName { get; set; }
        public string Othernames { get; set; }
        public string PayerName { get; set; }
        public string PhoneNo { get; set; }
        public string Email { get; set; }
        public DateTime? DateOfBirth { get; set; }
        public string PostalAddress { get; set; }
        public string JtbUtin { get; set; }
        public bool IsActive { get; set; }
        public string IsActiveStatus { get; set; }
        public string Occupation { get; set; }
        public bool IsRegConfirmed { get; set; }
        public string EmployerName { get; set; }
        public string EmployerAddress { get; set; }
        public int? StateOfOrigin { get; set; }
        public string TaxAgentReferenceNumber { get; set; }
        public long AddressId { get; set; }
        public string TaxAgentName { get; set; }
        public string TaxAgentUtin { get; set; }
        public int GenderId { get; set; }
        public string GenderType { get; set; }
        public int? MaritalStatusId { get; set; }
        public string MaritalStatusType { get; set; }
        public string CountryCode { get; set; }
        public string Nationality { get; set; }
        public long? RevenueOfficeId { get; set; }
        public string RevenueOfficeCode { get; set; }
        public string RevenueOfficeName { get; set; }
        public string RegMode { get; set; }
        public string RegChannelName { get; set; }
        public string Photograph { get; set; }
        public string Signature { get; set; }
        public DateTime CreatedDate { get; set; }
        public string PayerAddress { get; set; }
        /// <summary>
        /// A null TaxAgentReferenceNumber gives SelfEmployed, and any non-null value, even blank
        /// text, gives Employed. For example, a payer with agent reference "TA01" reads as
        /// Employed, and one with no reference reads as SelfEmployed.
        /// </summary>
        public PayerType PayerType { get { return this.TaxAgentReferenceNumber == null ? PayerType.SelfEmployed : PayerType.Employed; } }
        /// <summary>
        /// The label follows PayerType: Employed maps to "Employed" and every other value maps to
        /// "Self-Employed/Others".
        /// </summary>
        public string TaxPayerTypeName { get { return this.PayerType == PayerType.Employed ? "Employed" : "Self-Employed/Others"; } }


    }

    public class TaxPayerBasicInfoDto
    {
        public long TaxPayerId { get; set; }
        public string TaxPayerReferenceNumber { get; set; }
        public string PayerUtin { get; set; }
        public string CourtesyTitle { get; set; }
        public string LastName { get; set; }
        public string FirstName { get; set; }
        public string Othernames { get; set; }
        public string PayerName { get; set; }
        public DateTime? DateOfBirth { get; set; }
        public string PhoneNo { get; set; }
        public string Email { get; set; }
        public long? RevenueOfficeId { get; set; }
        public string RevenueOfficeName { get; set; }
    }

    /// <summary>
    /// Inherits the basic identity and contact fields and adds agent, photograph and creation date
    /// data. Its PayerType and TaxPayerTypeName repeat the rules in TaxPayerViewModel, so a change
    /// to one pair must also be made to the other.
    /// </summary>
    public class TaxPayerDetailsDto : TaxPayerBasicInfoDto
    {
        public string TaxAgentReferenceNumber { get; set; }
        public string TaxAgentName { get; set; }
        public string TaxAgentUtin { get; set; }
        public string Photograph { get; set; }
        public DateTime CreatedDate { get; set; }
        public PayerType PayerType { get { return this.TaxAgentReferenceNumber == null ? PayerType.SelfEmployed : PayerType.Employed; } }
        public string TaxPayerTypeName { get { return this.PayerType == PayerType.Employed ? "Employed" : "Self-Employed/Others"; } }
    }

    public class TaxPayerLocalise
    {
        public long RevenueOffice { get; set; }
        public string PayerUtin { get; set; }
    }

    /// <summary>
    /// Holds one field change as three plain strings, Name, Pk and Value, so any parsing or type
    /// checking of Value is left to the code that consumes it.
    /// </summary>
    public class TaxPayerEditableField
    {
        public string Name { get; set; }
        public string Pk { get; set; }
        public string Value { get; set; }
    }
}
