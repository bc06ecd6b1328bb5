/*
 * Records one tax payment assessment batch for a taxpayer and applies its effects to payments and
 * assessments. The method builds a TaxPaymentAssessment header with one log row per payment detail
 * of every mapping. It sends summed amount-used figures per payment reference to
 * UpdatePaymentNormalisationAmountUsed and passes each assessment id with its joined receipt
 * numbers to NormaliseAssessments. Finally it adds the header to the context. It calls no
 * SaveChanges itself, so the added header is persisted only by a later save on the same context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyveNo.Core.Domain.Dto;
using CyveNo.Core.Domain;
using GalriNo.Utilities;
using GalriNo.Extensions;
using System.Data.Entity;
using System.Linq.Expressions;
using GalriNo.Collections.Extensions;

namespace CyveNo.Data.Entity
{
    public static partial class ContextExtensions
    {

        public static CyveNoResponse ProcessTaxPaymentAssessment(this CyveNoSuiteDataContext context, string taxPayerReferenceNumber, int periodId, List<AssessmentPaymentMapping> assessmentPaymentMappings, string createdBy)
        {
            var cyveNoResult = new CyveNoResponse();
            // Single throws when no taxpayer, or more than one, has this reference number.
            var payer = context.TaxPayers.Single(x => x.TaxPayerReferenceNumber == taxPayerReferenceNumber);
            var fiscalPeriod = context.GetCurrentFiscalYear(periodId);
            // BatchNumber joins the payer's UTIN, the fiscal tax year and the current local time
            // to the second with slashes, so two batches for one payer within the same second get
            // the same number.
            var batchNumber = string.Format("{0}/{1}/{2:yyyyMMddHHmmss}", payer.PayerUtin, fiscalPeriod.TaxYear, DateTime.Now);

            var taxPaymentAssessment = new TaxPaymentAssessment
            {
                TaxPayerReferenceNumber = payer.TaxPayerReferenceNumber,
                PeriodID = fiscalPeriod.PeriodID,
                TaxYear = fiscalPeriod.TaxYear,
                BatchNumber = batchNumber,
                CreatedBy = createdBy,
                CreatedDate = DateTime.Now
            };

            foreach (var assessmentPaymentMapping in assessmentPaymentMappings)
            {
                foreach (var paymentDetails in assessmentPaymentMapping.PaymentDetails)
                {
                    // Every log row is marked as normalised and not reversed, and carries the
                    // detail's TccApplicationId.
                    var taxPaymentDetails = new TaxPaymentAssessmentLog
                    {
                        AssessmentId = assessmentPaymentMapping.AssessmentId,
                        AssessmentNo = assessmentPaymentMapping.AssessmentNo,
                        AssessmentAmount = paymentDetails.AssessmentAmount,
                        AssessmentBalance = paymentDetails.AssessmentBalance,
                        PaymentAmount = paymentDetails.PaymentAmount,
                        PaymentBalance = paymentDetails.PaymentBalance,
                        SequenceNo = paymentDetails.SequenceNo,
                        IsPaymentNormalised = true,
                        PaymentId = paymentDetails.PaymentId,
                        TccReversed = false,
                        TccApplicationId = paymentDetails.TccApplicationId
                    };

                    taxPaymentAssessment.TaxPaymentAssessmentLogs.Add(taxPaymentDetails);
                }
            }

            // On taxpayment assessment, there are additional things to do other than insert the assessment logs.
            // Namely, the mapping assessment amounts and payment amounts need to reflect immediately for the assessment and
            // just the payment amounts for the PaymentNormalisation table with its generated PaymentRefNumbers.

            var paymentAmountUsedByPaymentRefNumber = assessmentPaymentMappings.SelectMany(x => x.PaymentDetails).GroupBy(a => a.PaymentRefNumber)
                .Select(grp => new NameValue<decimal>
                {
                    Name = grp.Key,
                    Value = grp.Sum(x => Math.Abs(x.PaymentBalance - x.PaymentAmount))
                }).ToList();

            // Example: two details for one reference, with PaymentAmount 500 and PaymentBalance
            // 200, and with PaymentAmount 300 and PaymentBalance 300, give 300 + 0 = 300 as that
            // reference's amount used. Math.Abs gives the same result whichever of the two values
            // is larger.
            context.UpdatePaymentNormalisationAmountUsed(paymentAmountUsedByPaymentRefNumber);

            // for the sake of the assessment we need to group by the id. since that is the unique row.
            var assessmentedAmountsByAssessmentIds = assessmentPaymentMappings.GroupBy(a => a.AssessmentId)
                .Select(grp => new NameValue<long>
                {
                    Value = grp.Key,
                    Name = grp.SelectMany(x => x.PaymentDetails).ToDelimitedString(x => x.ReceiptNo)
                }).ToList();

            // Mappings sharing an AssessmentId are merged into one entry whose Name joins the
            // receipt numbers of all their details, so each assessment row is sent once.
            context.NormaliseAssessments(assessmentedAmountsByAssessmentIds);
            context.TaxPaymentAssessments.Add(taxPaymentAssessment);

            cyveNoResult.Status = true;

            return cyveNoResult;
        }
    }
}
