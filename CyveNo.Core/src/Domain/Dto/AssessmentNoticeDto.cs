/*
 * Extends the assessment view model with notice details: payer and business text, income
 * breakdowns, relief and levy amounts, report header info and a derived status label.
 */
using System.Collections.Generic;
using CyveNo.Core.Domain.ViewModel;

namespace CyveNo.Core.Domain.Dto
{
    public class AssessmentNoticeDto : AssessmentViewModel
    {
        public string BusinessName { get; set; }
        public string PayerAddress { get; set; }
        public decimal DoubleTaxationRelief { get; set; }
        public decimal DevelopmentLevy { get; set; }
        public ReportDetailsDto ReportInfo { get; set; }
        public decimal BusinessIncome { get; set; }
        public decimal EmploymentIncome { get; set; }
        public decimal ShareOfPartnership { get; set; }
        public decimal NonTaxableIncome { get; set; }
        public decimal IncomeWithTaxDeducted { get; set; }
        public decimal OtherIncome { get; set; }

        /// <summary>
        /// Returns null once the inherited IsApproved is true; when it is false or null, a RegMode
        /// of exactly "SS" gives "Self Assessment" and any other value gives "Interim Assessment".
        /// </summary>
        public string AssessmetStatus
        {
            get
            {
                if (IsApproved.GetValueOrDefault())
                {
                    return null;
                }
                return RegMode == "SS" ? "Self Assessment" : "Interim Assessment";
            }
        }

    }

}
