/*
 * Holds employee return rows in raw text form, together with agent-level period and approval
 * records. The self-service annual row is the plain annual row plus filing context: registration
 * mode, return type, agent, tax year, creating user and merchant. The monthly row drops the months
 * count and the tax payable figure. AgentReturnsInfoDto and AgentReturnsApprovalDetails tie an
 * agent reference to a period and to an approval decision.
 */
using System;

namespace CyveNo.Core.Domain.Dto
{
    public class AnnualReturnsSelfServiceTempDto
    {
        public string StaffId { get; set; }
        public string Utin { get; set; }
        public string Surname { get; set; }
        public string Othernames { get; set; }
        public string Months { get; set; }
        /// <summary>
        /// Amounts and counts are strings, so a blank or malformed cell is kept exactly as given.
        /// Converting to numbers, and deciding what blank or bad text means, happens wherever these
        /// rows are read.
        /// </summary>
        public string Income { get; set; }
        public string BenefitInKind { get; set; }
        public string Pension { get; set; }
        public string HealthInsurance { get; set; }
        public string HousingFund { get; set; }
        public string LifeAssurance { get; set; }
        public string TaxPayable { get; set; }
        public string TaxDeducted { get; set; }
        public string RegMode { get; set; }
        public string ReturnType { get; set; }
        /// <summary>
        /// ReturnClass is the one typed number in the row, so it reads as 0 when it is not set.
        /// </summary>
        public int ReturnClass { get; set; }

        public string TaxAgentUtin { get; set; }
        public string TaxAgentReferenceNumber { get; set; }
        public string TaxYear { get; set; }
        public string CreatedBy { get; set; }
        public string MerchantCode { get; set; }
        public string UserFirstName { get; set; }
        public string UserLastName { get; set; }
        public string UserEmail { get; set; }
    }

    public class AnnualReturnsTempDto
    {
        public string StaffId { get; set; }
        public string Utin { get; set; }
        public string Surname { get; set; }
        public string Othernames { get; set; }
        public string Months { get; set; }
        public string Income { get; set; }
        public string BenefitInKind { get; set; }
        public string Pension { get; set; }
        public string HealthInsurance { get; set; }
        public string HousingFund { get; set; }
        public string LifeAssurance { get; set; }
        public string TaxDeducted { get; set; }
        public string TaxPayable { get; set; }
        public int ReturnClass { get; set; }
    }

    public class MonthlyReturnsTempDto
    {
        public string StaffId { get; set; }
        public string Utin { get; set; }
        public string Surname { get; set; }
        public string Othernames { get; set; }
        public string Income { get; set; }
        public string BenefitInKind { get; set; }
        public string Pension { get; set; }
        public string HealthInsurance { get; set; }
        public string HousingFund { get; set; }
        public string LifeAssurance { get; set; }
        public string TaxDeducted { get; set; }
    }

    public class AgentReturnsInfoDto
    {
        public string TaxAgentReferenceNumber { get; set; }
        public string PeriodValue { get; set; }
        /// <summary>
        /// Period pairs two ints through NameValue, while PeriodValue holds a separate text form;
        /// nothing here keeps the two in step.
        /// </summary>
        public GalriNo.Utilities.NameValue<int, int> Period { get; set; }
    }

    public class AgentReturnsApprovalDetails
    {
        public int ReturnsApprovalId { get; set; }
        public string TaxAgentReferenceNumber { get; set; }
        public string ApprovalComments { get; set; }
        /// <summary>
        /// This is nullable, so a record with no decision yet can be told apart from one whose
        /// status is false.
        /// </summary>
        public bool? ApprovalStatus { get; set; }
        public string ApprovedBy { get; set; }
        public DateTime? ApprovalDate { get; set; }
        public long UserId { get; set; }
        public int? PeriodID { get; set; }
        public int? Year { get; set; }
    }
}
