/*
 * Flat view of one employee's annual-return staging record, as produced by
 * MapToAnnualReturnsTempDtos, including the outcome message and status recorded for that row.
 */
namespace CyveNo.Service.Organisation.Dto
{
    public class EmployeeAnnualReturnsTempDto
    {
        public long EmployeeTempId { get; set; }
        public string TaxAgentReferenceNumber { get; set; }
        public string StaffId { get; set; }
        /// <summary>
        /// Filled from the staging record's Utin.
        /// </summary>
        public string StaffTin { get; set; }
            
        public string Surname { get; set; }
        public string Othernames { get; set; }       

        /// <summary>
        /// Month and money values stay as unparsed strings, as on the record; only Year is numeric.
        /// </summary>
        public string Months { get; set; }
        public string Income { get; set; }
        public string BenefitInKind { get; set; }
        public string Pension { get; set; }
        public string HealthInsurance { get; set; }
        public string HousingFund { get; set; }
        public string LifeAssurance { get; set; }
        public string TaxDeducted { get; set; }

        public int Year { get; set; }
              
        /// <summary>
        /// Both values are copied unchanged from the staging record.
        /// </summary>
        public bool ResponseStatus { get; set; }
        public string ResponseMessage { get; set; }
    }
}
