/*
 * Gives TaxAgent TaxAgent-prefixed names for its own stored fields, so code that uses either name
 * reads and writes the same value, and adds further agent details as plain properties.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace CyveNo.Data
{
    public partial class TaxAgent
    {
        /// <summary>
        /// [NotMapped] keeps Entity Framework from making a column for the alias. Reads and writes
        /// pass through to TaxAgentReferenceNumber, so both names always agree.
        /// </summary>
        [NotMapped]
        public string TaxAgentReferenceNo { get => TaxAgentReferenceNumber; set => TaxAgentReferenceNumber = value; }
        [NotMapped]
        public string TaxAgentEmail { get => Email; set => Email = value; }
        [NotMapped]
        public string TaxAgentPhoneNo { get => PhoneNo; set => PhoneNo = value; }
        [NotMapped]
        public string TaxAgentJTB_TIN { get => JtbUtin; set => JtbUtin = value; }
        [NotMapped]
        public string RegNo { get => RegistrationNo; set => RegistrationNo = value; }
        /// <summary>
        /// A nullable alias of BusinessTypeId: null here clears BusinessTypeId.
        /// </summary>
        [NotMapped]
        public Nullable<int> TaxAgentBusinessSegmentID { get => BusinessTypeId; set => BusinessTypeId = value; }

        /// <summary>
        /// Unlike the aliases above, these hold values of their own.
        /// </summary>
        public string TaxAgentAccountNumber { get; set; }
        public string TaxAgentBankCode { get; set; }
        public string TaxAgentCourtesyTitle { get; set; }
        public string TaxAgentLastName { get; set; }
        public string TaxAgentFirstName { get; set; }
        public string TaxAgentOtherNames { get; set; }
        public Nullable<int> TaxAgentGenderId { get; set; }
        public Nullable<System.DateTime> TaxAgentDateOfBirth { get; set; }
        public string TaxAgentResidentialAddress { get; set; }
        public Nullable<int> TaxAgentResidentialCityID { get; set; }
        public Nullable<int> TaxAgentResidentialLGAID { get; set; }
        public Nullable<int> TaxAgentResidentialStateID { get; set; }
        public string TaxAgentNationalIdentityNumber { get; set; }
        public string LicenseNumber { get; set; }
        public Nullable<System.DateTime> LicenceIssueDate { get; set; }
        public Nullable<System.DateTime> LicenceEXpiryDate { get; set; }
        public string TaxAgentBusinessSegment { get; set; }
    }
}
