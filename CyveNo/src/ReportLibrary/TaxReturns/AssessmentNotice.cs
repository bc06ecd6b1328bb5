/*
 * Telerik report for one assessment notice. The first time the data source is read, it takes the
 * merchant code and transaction id from the report parameters and loads the rows through that
 * merchant's EntityManager.
 */
using System;
using System.Collections.Generic;
using Telerik.Reporting;
using CyveNo.Core.Domain.Dto;
using CyveNo.Data.Entity;

namespace CyveNo.ReportLibrary.TaxReturns
{
    /// <summary>
    /// The notice of an assessment: the merchant's assessment whose transaction id the parameters name.
    /// </summary>
    public class AssessmentNotice : Report
    {
        public AssessmentNotice()
        {
            Name = "Assessment Notice";
            ReportParameters.Add(new ReportParameter("ParamMerchantCode", null));
            ReportParameters.Add(new ReportParameter("ParamTransactionId", null));
        }

        public override object DataSource
        {
            // The rows are loaded on first read and then kept, so the parameters must be set
            // before anything reads DataSource.
            get => base.DataSource ?? (base.DataSource = GetAssessmentNotice());
            set => base.DataSource = value;
        }

        private List<AssessmentNoticeDto> GetAssessmentNotice()
        {
            var merchantCode = Convert.ToString(ReportParameters["ParamMerchantCode"].Value);
            Guid.TryParse(Convert.ToString(ReportParameters["ParamTransactionId"].Value), out var transactionId);

            // An unknown merchant gives an empty list, so the report renders with no rows.
            if (!EntityManager.IsMerchantValid(merchantCode))
                return new List<AssessmentNoticeDto>();

            using (var entityManager = new EntityManager(merchantCode))
            {
                return entityManager.GetAssessmentNotice(transactionId);
            }
        }
    }
}
