/*
 * Groups the assessments and the payments that are shown together for one tax clearance
 * application.
 */
using System.Collections.Generic;
using CyveNo.Core.Domain.Dto;

namespace CyveNo.Core.Domain.ViewModel
{
    public class TaxClearanceApplicationDetailsViewModel
    {
        public List<AssessmentViewModel> Assessments { get; set; }
        public List<PaymentNormDto> Payments { get; set; }
    }
}
