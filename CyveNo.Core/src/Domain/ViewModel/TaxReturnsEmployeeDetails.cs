/*
 * Describes one employee's return line, linked to a tax agent and a taxpayer: employer, months
 * covered, gross income, tax already paid, approval state, and the pension, health insurance,
 * housing fund and life assurance amounts.
 */
namespace CyveNo.Core.Domain.ViewModel
{
    public class TaxReturnsEmployeeDetails
    {
        public long EmployeeReturnsId { get; set; }
        public string TaxAgentReferenceNumber { get; set; }
        public string TaxPayerReferenceNumber { get; set; }
        public int NoOfMonths { get; set; }
        public string EmployerName { get; set; }
        public decimal GrossIncome { get; set; }
        public decimal TaxPaid { get; set; }
        public bool ApprovalStatus { get; set; }
        public decimal Pension { get; set; }
        public decimal HealthInsurance { get; set; }
        public decimal HousingFund { get; set; }
        public decimal LifeAssurance { get; set; }

    }
}
