/*
 * Turns a set of assessment-to-payment mappings into a recorded batch, and reads payment and
 * certificate data for those steps. ProcessTaxPaymentAssessmentV2 creates one batch header with a
 * log row for each payment detail. It passes per-payment amounts used to
 * UpdatePaymentNormalisationAmountUsed and per-assessment receipt lists to NormaliseAssessments,
 * then adds the batch to the context. The query helpers return a payer's payments, filtered either
 * by amount remaining or by amount, and project certificates into TccDto.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using GalriNo.Collections.Extensions;
using GalriNo.Utilities;
using CyveNo.Core.Domain;
using CyveNo.Core.Domain.Dto;

namespace CyveNo.Data.Entity
{
    public static partial class ContextExtensions
    {               
        /// <summary>
        /// Takes mappings shaped like those from ProcessAssessmentPaymentMapping. It doesn't call
        /// SaveChanges itself, so the added batch is written only when the context is saved.
        /// </summary>
        public static CyveNoResponse ProcessTaxPaymentAssessmentV2(this CyveNoSuiteDataContext context,
            string taxPayerReferenceNumber, int periodId,
            List<AssessmentPaymentMapping> assessmentPaymentMappings, string createdBy)
        {
            // The taxpayer lookup below uses Single, which throws when no taxpayer or more than
            // one has the reference number.
            var cyveNoResponse = new CyveNoResponse();

            //validate the taxpayer
            var taxPayer =
                context.TaxPayers.Single(x =>
                    x.TaxPayerReferenceNumber == taxPayerReferenceNumber);

            // The tax year and period on the batch come from this fiscal-year lookup, not from the
            // assessments.
            var fiscalPeriod = ContextExtensions.GetCurrentFiscalYear(context, periodId);

            //create the batch no
            var batchNumber = $"{taxPayer.PayerUtin}/{fiscalPeriod.TaxYear}/{System.DateTime.Now:yyyyMMddHHmmss}";

            // Batch number is the payer's UTIN, the tax year and the local time to the second, so
            // two calls in the same second for the same payer and year produce the same number.
            var taxPaymentAssessment = new TaxPaymentAssessment
            {
                TaxPayerReferenceNumber = taxPayer.TaxPayerReferenceNumber,
                PeriodID = fiscalPeriod.PeriodID,
                TaxYear = fiscalPeriod.TaxYear,
                BatchNumber = batchNumber,
                CreatedBy = createdBy,
                CreatedDate = System.DateTime.Now
            };

            foreach (AssessmentPaymentMapping aPMapping in assessmentPaymentMappings)
            {
                // One log row for each payment applied to an assessment, copying that detail's
                // amounts, sequence number and TCC application id.
                foreach (AssessmentPaymentDetails aPDetails in aPMapping.PaymentDetails)
                {
                    var taxPaymentAssessmentLog = new TaxPaymentAssessmentLog
                    {
                        AssessmentId = aPMapping.AssessmentId,
                        AssessmentNo = aPMapping.AssessmentNo,
                        AssessmentAmount = aPDetails.AssessmentAmount,
                        AssessmentBalance = aPDetails.AssessmentBalance,
                        PaymentAmount = aPDetails.PaymentAmount,
                        PaymentBalance = aPDetails.PaymentBalance,                        
                        SequenceNo = aPDetails.SequenceNo,
                        IsPaymentNormalised = true,
                        PaymentId = aPDetails.PaymentId,
                        TccReversed = false,
                        TccApplicationId = aPDetails.TccApplicationId
                    };
                    // Logs are attached to the batch's collection, so they are added along with
                    // the batch further down.
                    taxPaymentAssessment.TaxPaymentAssessmentLogs.Add(taxPaymentAssessmentLog);
                   
                }
            }

            //update the amount used on each payment normalisation
            var grpPayments = assessmentPaymentMappings.SelectMany(x => x.PaymentDetails)
                .GroupBy(a => a.PaymentRefNumber)
                .Select(grp => new NameValue<decimal> {
                    Name = grp.Key,                  
                    Value = grp.Sum(x => System.Math.Abs(x.PaymentBalance - x.PaymentAmount))
                });
            // Per payment reference, the amount used is the sum of |PaymentBalance -
            // PaymentAmount|. Example: a detail with 1500 and 0 gives 1500, and one with 800 and
            // 300 gives 500. The grouping is by PaymentRefNumber, not PaymentId.
            var paymentNormAmountUsedUpdates = grpPayments.ToList();
            UpdatePaymentNormalisationAmountUsed(context, paymentNormAmountUsedUpdates);

            // One entry per assessment id, whose Name is the receipt numbers of its payment
            // details joined with a comma separator.
            var grpAssmts = assessmentPaymentMappings.GroupBy(a => a.AssessmentId)
                .Select(grp => new NameValue<long>
                {
                    Value = grp.Key,
                    Name = grp.SelectMany(x => x.PaymentDetails)
                        .ToDelimitedString(x => x.ReceiptNo, ",")
                });
            var assessmentPaymentStatusUpdates = grpAssmts.ToList();

            //update the assessment
            NormaliseAssessments(context, assessmentPaymentStatusUpdates);

            // The batch and its logs are added after both updates are queued.
            context.TaxPaymentAssessments.Add(taxPaymentAssessment);

            cyveNoResponse.Status = true;
           
            return cyveNoResponse;
        }

        /// <summary>
        /// Only rows with AmountRemaining above zero, so fully used payments are excluded.
        /// </summary>
        public static List<PaymentNormDto> GetPayerAvailablePayments(this CyveNoSuiteDataContext context, int merchantId, string taxPayerReferenceNumber)
        {
            return context.PaymentNormalisations.
                Where(x => x.MerchantId == merchantId && x.TaxPayerReferenceNumber == taxPayerReferenceNumber  && x.AmountRemaining > 0).MapToPaymentNormDto().ToList();
        }

        public static List<PaymentNormDto> GetPayerAvailablePaymentsForTccReversal(this CyveNoSuiteDataContext context,
            int merchantId, string taxPayerReferenceNumber)
        {
            // Filters on Amount rather than AmountRemaining, so payments that are already fully
            // used are still returned.
            return context.PaymentNormalisations.
                Where(x => x.MerchantId == merchantId && x.TaxPayerReferenceNumber == taxPayerReferenceNumber && x.Amount > 0).MapToPaymentNormDto().ToList();
        }

        /// <summary>
        /// Projection on an IQueryable, so the query provider translates it. Name is Lastname,
        /// Firstname and Othernames joined with single spaces.
        /// </summary>
        public static IQueryable<TccDto> MapToTccDto(this IQueryable<TaxCertificate> taxCertificates, string merchantCode)
        {
            // The approval fields come from FirstOrDefault over TccApplications with no ordering
            // applied.
            return taxCertificates.Select(x => new TccDto
            {
                MerchantCode = merchantCode,
                TccNo = x.TccNo,
                TaxPayerReferenceNumber = x.TaxPayerReferenceNumber,
                Utin = x.Utin,
                JtbUtin = x.TaxPayer.JtbUtin,
                TaxYear = x.TaxYear,
                PeriodId = x.PeriodID,
                CourtesyTitle = x.CourtesyTitle,
                Firstname = x.Firstname,
                Lastname = x.Lastname,
                Othernames = x.Othernames,
                Name = x.Lastname + " " + x.Firstname + " " + x.Othernames,
                RevenueOfficeId = x.RevenueOfficeId,
                ProcessingStation = x.ProcessingStation,
                Address = x.Address,
                BusinessName = x.BusinessName,
                IncomeSource = x.IncomeSource,
                IssuedDate = x.IssuedDate,
                ExpiryDate = x.ExpiryDate,
                CreatedDate = x.CreatedDate,
                CreatedBy = x.CreatedBy,
                TaxAgentReferenceNumber = x.TaxPayer.TaxAgentReferenceNumber,

                IsApproved = x.IsApproved,
                ApprovedBy = x.TccApplications.FirstOrDefault().ApprovedBy,
                ApprovedDate = x.TccApplications.FirstOrDefault().ApprovedDate,
                ApprovedComments = x.TccApplications.FirstOrDefault().ApprovedComments
            });
        }
       
    }
}
