/*
 * Matches a payer's available payments against their fresh assessments for a period, oldest tax
 * year first. For each year, an approved annual return with tax deducted lowers the amount still
 * owed. The rest is covered from payments taken oldest first, and each payment used adds one
 * detail line to the result. Both methods draw on one shared in-memory payment list, so earlier
 * years use up balances that later years would see. Either method stops with a status message at
 * the first assessment that the payments can't cover.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Linq.Expressions;
using GalriNo.Domain;
using GalriNo.Extensions;
using CyveNo.Core.Domain;
using CyveNo.Core.Domain.Dto;
using Z.EntityFramework.Plus;
using System.Data.SqlClient;
using System.Data;
using System.Data.Entity;
using CyveNo.Core.Extensions;

namespace CyveNo.Data.Entity
{
    public static partial class ContextExtensions
    {
        /// <summary>
        /// Returns either the full list of mappings with Status set, or a response with only
        /// StatusMessage set when there are no payments or they fall short.
        /// </summary>
        public static CyveNoResponse<List<AssessmentPaymentMapping>> ProcessAssessmentPaymentMapping(this CyveNoSuiteDataContext context, int merchantId, string taxPayerReferenceNumber, int periodId)
        {
            var response = new CyveNoResponse<List<AssessmentPaymentMapping>>();
            // Payment DTOs loaded once; their AmountUsed and AmountRemaining are changed in memory
            // below, so later assessments only see what earlier ones left over.
            var _payerPayments = GetPayerAvailablePayments(context, merchantId, taxPayerReferenceNumber);
            if (_payerPayments.Any() is not true)
            {
                // With no payments, the message reports the total of the positive assessment
                // amounts only; negative or zero amounts are left out of the sum.
                var amount = GetAssessmentsForTccProcessingFreshOnly(context, merchantId, taxPayerReferenceNumber, periodId).MapToPayerAssessmentDetails().ToList().Where(x => Convert.ToDecimal(x.AssessmentAmount) > 0).Sum(x=> Convert.ToDecimal(x.AssessmentAmount));
                response.StatusMessage = $"No available payments found for Assessment Balance of {amount:n2}, kindly confirm all payments have been normalized and normalized to the rightful Utin.";
                return response;
            }
            List<AssessmentPaymentMapping> mapping = new List<AssessmentPaymentMapping>();
            // The same assessment query runs a second time here, and the materialised list is what
            // the loop and the start-year calculation below work from.
            List<PayerAssessmentDetails> _payerAssessments = GetAssessmentsForTccProcessingFreshOnly(context, merchantId, taxPayerReferenceNumber, periodId).MapToPayerAssessmentDetails().ToList();
            // Shared by every assessment, so SequenceNo numbers all payment details across the
            // whole result in the order they were allocated.
            int sequenceNo = 0;

            // Ascending tax year means the oldest assessment takes the oldest payments first.
            foreach (var assessment in _payerAssessments.OrderBy(x=>x.TaxYear))
            {
                // Only an approved, non-deleted annual return for the same merchant, payer and tax
                // year counts; FirstOrDefault takes one if several match.
                var annualReturnCertificate = context.EmployeeAnnualReturns.Where(x => x.MerchantId == merchantId && x.TaxPayerReferenceNumber == assessment.TaxPayerReferenceNumber && x.Year == assessment.TaxYear && x.IsApproved == true && x.IsDeleted == false).FirstOrDefault();
                if (annualReturnCertificate is not null && annualReturnCertificate.TaxDeducted > 0)
                {
                     // calculate variance
                    var calculatedAmount = 0.00m;
                    // Both sides are compared after RoundUp(0). For example, an assessment of 5000
                    // with 3000 deducted leaves 2000 to pay, while 6000 deducted against 5000
                    // gives 0, and the payment loop is then skipped.
                    if (annualReturnCertificate.TaxDeducted.RoundUp(0) > assessment.AssessmentAmount.RoundUp(0))
                    {
                        calculatedAmount = 0.00m;
                    }
                    else if (annualReturnCertificate.TaxDeducted.RoundUp(0) <= assessment.AssessmentAmount.RoundUp(0)) 
                    {
                        calculatedAmount = assessment.AssessmentAmount.RoundUp(0) - annualReturnCertificate.TaxDeducted.RoundUp(0);
                    }


                    // AssessmentAmount on the mapping is the amount left after the annual-return
                    // deduction, not the raw assessment amount.
                    AssessmentPaymentMapping assessmentPaymentMapping = new AssessmentPaymentMapping()
                    {
                        AssessmentId = assessment.AssessmentId,
                        AssessmentNo = assessment.AssessmentNo,
                        TaxYear = assessment.TaxYear,
                        AssessmentAmount = calculatedAmount
                    };
                    // Running balance still owed on this assessment, reduced as each payment is
                    // applied.
                    var assessmentRemaingPaymentAmount = assessmentPaymentMapping.AssessmentAmount;
                    // Holds the mapping's own PaymentDetails reference, so the details added in
                    // the loop go into the mapping's collection.
                    var paymentDetails = assessmentPaymentMapping.PaymentDetails;
                    if (assessmentRemaingPaymentAmount > 0)
                        foreach (var payment in _payerPayments.Where(x => x.AmountRemaining > 0).OrderBy(x => x.PaymentDate))
                        {
                            // Earliest payment year accepted: highest assessed tax year minus 2.
                            // If the latest assessment is 2023, payments dated 2021 or later
                            // qualify and older ones are skipped. The list can't be empty here
                            // because the outer loop is iterating it.
                            var assessmentPaymentStartYearTimeLine = _payerAssessments.OrderByDescending(x => x.TaxYear).FirstOrDefault().TaxYear + 1 - 3;
                            if (assessmentPaymentStartYearTimeLine <= payment.PaymentDate.Year)
                            {
                                // Positive or zero means this payment covers the rest of the
                                // assessment; negative means the assessment still owes the
                                // difference. Example: 2000 owed against 1500 remaining gives
                                // -500, so AssessmentBalance is 500 and PaymentBalance is 0. A
                                // following payment of 800 gives 300, so AssessmentBalance is 0
                                // and PaymentBalance is 300.
                                var amountPaymentBalance = payment.AmountRemaining.ToDecimalOrDefault() - assessmentRemaingPaymentAmount;
                                var paymentDetail = new AssessmentPaymentDetails()
                                {
                                    SequenceNo = ++sequenceNo,
                                    PaymentRefNumber = payment.PaymentReferenceNumber,
                                    PaymentId = payment.PaymentId,
                                    ReceiptNo = payment.ReceiptNo,
                                    AssessmentAmount = assessmentRemaingPaymentAmount,
                                    AssessmentBalance = amountPaymentBalance >= 0 ? 0 : Math.Abs(amountPaymentBalance),
                                    PaymentAmount = payment.AmountRemaining, //remaing calculated
                                    PaymentBalance = amountPaymentBalance >= 0 ? amountPaymentBalance : 0 // remaing calculated

                                };
                                // The amount actually taken from this payment: the whole remaining
                                // debt when the payment covers it, otherwise all of the payment.
                                // In the example above, 1500 is taken and then 500.
                                var paymentDetailsAmountNormalised = amountPaymentBalance >= 0 ? assessmentRemaingPaymentAmount : payment.AmountRemaining;
                                // Updating the shared DTO here keeps the same money from being
                                // allocated again to a later tax year.
                                payment.AmountUsed += paymentDetailsAmountNormalised;
                                payment.AmountRemaining = payment.AmountRemaining - paymentDetailsAmountNormalised;
                                assessmentRemaingPaymentAmount = amountPaymentBalance >= 0 ? 0 : Math.Abs(amountPaymentBalance);
                                paymentDetails.Add(paymentDetail);
                                // Stops at the first payment that settles the assessment, so later
                                // payments stay free for the next year.
                                if (assessmentRemaingPaymentAmount <= 0)
                                    break;
                            }
                            
                        }
                    // Returns without a ResponseObject, so any mappings built for earlier years
                    // are not handed back.
                    if (assessmentRemaingPaymentAmount > 0)
                    {
                        response.StatusMessage = $"Insufficient Payments. Assessment Balance for {assessment.AssessmentNo} = {assessmentRemaingPaymentAmount:n2}";
                        return response;
                    }
                    if (assessmentRemaingPaymentAmount <= 0)
                    {
                        assessmentRemaingPaymentAmount = 0;
                        // Assigns the same collection that was filled above, then records the
                        // settled mapping.
                        assessmentPaymentMapping.PaymentDetails = paymentDetails;
                        mapping.Add(assessmentPaymentMapping);
                    }

                    
                }
                else 
                {

                    // No usable annual return, so the full assessment amount after RoundUp(0) must
                    // be covered by payments.
                    AssessmentPaymentMapping assessmentPaymentMapping = new AssessmentPaymentMapping()
                    {
                        AssessmentId = assessment.AssessmentId,
                        AssessmentNo = assessment.AssessmentNo,
                        TaxYear = assessment.TaxYear,
                        AssessmentAmount = assessment.AssessmentAmount.RoundUp(0)
                    };
                    // Same allocation loop as the annual-return branch, starting from the whole
                    // rounded assessment amount.
                    var assessmentRemaingPaymentAmount = assessmentPaymentMapping.AssessmentAmount;
                    var paymentDetails = assessmentPaymentMapping.PaymentDetails;
                    if (assessmentRemaingPaymentAmount > 0)
                        foreach (var payment in _payerPayments.Where(x => x.AmountRemaining > 0).OrderBy(x => x.PaymentDate))
                        {
                            // Same cut-off as above: payments dated before the highest tax year
                            // minus 2 are not used.
                            var assessmentPaymentStartYearTimeLine = _payerAssessments.OrderByDescending(x => x.TaxYear).FirstOrDefault().TaxYear + 1 - 3;
                            if (assessmentPaymentStartYearTimeLine <= payment.PaymentDate.Year)
                            {
                                // Same balance arithmetic as above: payment remaining minus amount
                                // still owed decides whether the payment settles the assessment or
                                // is used up completely.
                                var amountPaymentBalance = payment.AmountRemaining.ToDecimalOrDefault() - assessmentRemaingPaymentAmount;
                                var paymentDetail = new AssessmentPaymentDetails()
                                {
                                    SequenceNo = ++sequenceNo,
                                    PaymentRefNumber = payment.PaymentReferenceNumber,
                                    PaymentId = payment.PaymentId,
                                    ReceiptNo = payment.ReceiptNo,
                                    AssessmentAmount = assessmentRemaingPaymentAmount,
                                    AssessmentBalance = amountPaymentBalance >= 0 ? 0 : Math.Abs(amountPaymentBalance),
                                    PaymentAmount = payment.AmountRemaining, //remaing calculated
                                    PaymentBalance = amountPaymentBalance >= 0 ? amountPaymentBalance : 0 // remaing calculated

                                };
                                var paymentDetailsAmountNormalised = amountPaymentBalance >= 0 ? assessmentRemaingPaymentAmount : payment.AmountRemaining;
                                payment.AmountUsed += paymentDetailsAmountNormalised;
                                payment.AmountRemaining = payment.AmountRemaining - paymentDetailsAmountNormalised;
                                assessmentRemaingPaymentAmount = amountPaymentBalance >= 0 ? 0 : Math.Abs(amountPaymentBalance);
                                paymentDetails.Add(paymentDetail);
                                if (assessmentRemaingPaymentAmount <= 0)
                                    break;
                            }
                        }
                    if (assessmentRemaingPaymentAmount > 0)
                    {
                        // The message names the first assessment that the remaining payments
                        // couldn't cover, with the amount still owed.
                        response.StatusMessage = $"Insufficient Payments. Assessment Balance for {assessment.AssessmentNo} = {assessmentRemaingPaymentAmount:n2}";
                        return response;
                    }
                    if (assessmentRemaingPaymentAmount <= 0)
                    {
                        // Settled assessments are added in tax-year order, which is the order of
                        // the returned list.
                        assessmentPaymentMapping.PaymentDetails = paymentDetails;
                        mapping.Add(assessmentPaymentMapping);
                    }
                    else 
                    {
                        response.StatusMessage = $"Auto-calculation has encounter an error {assessmentRemaingPaymentAmount:c}";
                        return response;
                    }
                
                }
            }


            // Status is set only once every assessment has been fully covered.
            response.Status = true;
            response.ResponseObject = mapping;
            return response;
        }

        /// <summary>
        /// Works like ProcessAssessmentPaymentMapping, with three differences. It first writes the
        /// latest year's annual-return deduction to the assessment. It stamps each payment detail
        /// with tccApplicationId. It doesn't clamp a deduction larger than the assessment to zero.
        /// </summary>
        public static CyveNoResponse<List<AssessmentPaymentMapping>> ProcessAssessmentPaymentMappingV2(this CyveNoSuiteDataContext context, int merchantId, string taxPayerReferenceNumber, int periodId, long? tccApplicationId)
        {
            var response = new CyveNoResponse<List<AssessmentPaymentMapping>>();
            // Assessment entities are kept here so the highest-year assessment can be changed and
            // saved below.
            var payerAssessments = GetAssessmentsForTccProcessingFreshOnly(context, merchantId, taxPayerReferenceNumber, periodId);
            // Mapped and materialised here, before the highest-year update below, so the loop
            // works from the values read at this point.
            var _payerAssessments = payerAssessments.MapToPayerAssessmentDetails().ToList();
            //Check highest tax year assessment.. if its not paid and employeeannualreturn exist and is not 0, set taxcredit of assessment to employeeannual tax deducted attribute and change payment receipt.

            var highestTaxYearAssessment = payerAssessments.OrderByDescending(a => a.AssessmentYear).FirstOrDefault();
            if (highestTaxYearAssessment != null && highestTaxYearAssessment.TaxPaid == 0)
            {
                // Same filter as the per-year lookup: approved, not deleted, same merchant, payer
                // and year.
                var highestYearAnnualReturnCertificate = context.EmployeeAnnualReturns.Where(x => x.MerchantId == merchantId && x.TaxPayerReferenceNumber == highestTaxYearAssessment.TaxPayerReferenceNumber && x.Year == highestTaxYearAssessment.AssessmentYear && x.IsApproved == true && x.IsDeleted == false).FirstOrDefault();
                if (highestYearAnnualReturnCertificate != null && highestYearAnnualReturnCertificate.TaxDeducted > 0)
                {
                    // Records the deducted tax as the assessment's credit, and sets the receipt to
                    // "PAYE" followed by the return year.
                    highestTaxYearAssessment.TaxCredit = highestYearAnnualReturnCertificate.TaxDeducted;
                    highestTaxYearAssessment.PaymentReceipt = $"PAYE {highestYearAnnualReturnCertificate.Year}";
                    // Saved at once, so the credit and receipt stay in the database even if
                    // allocation below later returns a shortfall message.
                    context.SaveChanges();
                }
            }
            // Payments load after the save above, from the same query GetPayerAvailablePayments
            // runs in the first method.
            var _payerPayments = GetPayerAvailablePayments(context, merchantId, taxPayerReferenceNumber);
            if (_payerPayments.Any() is not true)
            {
                // Sums only the positive assessment amounts for the message.
                var amount = _payerAssessments.Where(x => Convert.ToDecimal(x.AssessmentAmount) > 0).Sum(x => Convert.ToDecimal(x.AssessmentAmount));
                response.StatusMessage = $"No available payments found for Assessment Balance of {amount:n2}, ensure that all payments made by the payer have been credited and try again.";
            }
            List<AssessmentPaymentMapping> mapping = new List<AssessmentPaymentMapping>();
            int sequenceNo = 0;
            // Oldest tax year first, so earlier assessments take the oldest payments and
            // sequenceNo follows that order.
            foreach (var assessment in _payerAssessments.OrderBy(x => x.TaxYear))
            {
                // One lookup per assessment year for an approved, non-deleted annual return.
                var annualReturnCertificate = context.EmployeeAnnualReturns.Where(x => x.MerchantId == merchantId && x.TaxPayerReferenceNumber == assessment.TaxPayerReferenceNumber && x.Year == assessment.TaxYear && x.IsApproved == true && x.IsDeleted == false).FirstOrDefault();
                if (annualReturnCertificate is not null && annualReturnCertificate.TaxDeducted > 0)
                {
                    var calculatedAmount = 0.00m;
                    // Not clamped: a deduction larger than the assessment gives a negative amount,
                    // for example 5000 - 6000 = -1000. The loop below is then skipped, and the
                    // mapping is added with that negative AssessmentAmount and no details.
                    calculatedAmount = assessment.AssessmentAmount.RoundUp(0) - annualReturnCertificate.TaxDeducted.RoundUp(0);
                    AssessmentPaymentMapping assessmentPaymentMapping = new AssessmentPaymentMapping()
                    {
                        AssessmentId = assessment.AssessmentId,
                        AssessmentNo = assessment.AssessmentNo,
                        TaxYear = assessment.TaxYear,
                        AssessmentAmount = calculatedAmount
                    };
                    var assessmentRemaingPaymentAmount = assessmentPaymentMapping.AssessmentAmount;
                    var paymentDetails = assessmentPaymentMapping.PaymentDetails;
                    // The shared payment DTOs are drawn down oldest first, within the start-year
                    // window.
                    if (assessmentRemaingPaymentAmount > 0)
                        foreach (var payment in _payerPayments.Where(x => x.AmountRemaining > 0).OrderBy(x => x.PaymentDate))
                        {
                            // Earliest accepted payment year is the highest tax year minus 2, the
                            // same window as the first method.
                            var assessmentPaymentStartYearTimeLine = _payerAssessments.OrderByDescending(x => x.TaxYear).FirstOrDefault().TaxYear + 1 - 3;
                            if (assessmentPaymentStartYearTimeLine <= payment.PaymentDate.Year)
                            {
                                // Same arithmetic as the first method: remaining payment minus
                                // amount owed decides between a full settlement and a partial use
                                // of this payment.
                                var amountPaymentBalance = payment.AmountRemaining.ToDecimalOrDefault() - assessmentRemaingPaymentAmount;
                                // Each detail also carries tccApplicationId, which
                                // ProcessTaxPaymentAssessmentV2 copies onto its log row.
                                var paymentDetail = new AssessmentPaymentDetails()
                                {
                                    SequenceNo = ++sequenceNo,
                                    PaymentRefNumber = payment.PaymentReferenceNumber,
                                    PaymentId = payment.PaymentId,
                                    ReceiptNo = payment.ReceiptNo,
                                    AssessmentAmount = assessmentRemaingPaymentAmount,
                                    AssessmentBalance = amountPaymentBalance >= 0 ? 0 : Math.Abs(amountPaymentBalance),
                                    PaymentAmount = payment.AmountRemaining, //remaing calculated
                                    PaymentBalance = amountPaymentBalance >= 0 ? amountPaymentBalance : 0, // remaing calculated
                                    TccApplicationId = tccApplicationId
                                };
                                var paymentDetailsAmountNormalised = amountPaymentBalance >= 0 ? assessmentRemaingPaymentAmount : payment.AmountRemaining;
                                payment.AmountUsed += paymentDetailsAmountNormalised;
                                payment.AmountRemaining = payment.AmountRemaining - paymentDetailsAmountNormalised;
                                assessmentRemaingPaymentAmount = amountPaymentBalance >= 0 ? 0 : Math.Abs(amountPaymentBalance);
                                paymentDetails.Add(paymentDetail);
                                if (assessmentRemaingPaymentAmount <= 0)
                                    break;
                            }

                        }
                    if (assessmentRemaingPaymentAmount > 0)
                    {
                        // An early return here leaves ResponseObject unset, even when earlier
                        // years were mapped.
                        response.StatusMessage = $"Insufficient Payments. Assessment Balance for {assessment.AssessmentNo} = {assessmentRemaingPaymentAmount:n2}";
                        return response;
                    }
                    if (assessmentRemaingPaymentAmount <= 0)
                    {
                        // The settled mapping is recorded and the loop moves on to the next tax
                        // year.
                        assessmentPaymentMapping.PaymentDetails = paymentDetails;
                        mapping.Add(assessmentPaymentMapping);
                        continue;
                    }
                    response.StatusMessage = $"Auto-calculation has encounter an error {assessmentRemaingPaymentAmount:c}";
                    return response;

                }
                else
                {
                    // Without a usable annual return, the whole rounded assessment amount is
                    // allocated against payments.
                    AssessmentPaymentMapping assessmentPaymentMapping = new AssessmentPaymentMapping()
                    {
                        AssessmentId = assessment.AssessmentId,
                        AssessmentNo = assessment.AssessmentNo,
                        TaxYear = assessment.TaxYear,
                        AssessmentAmount = assessment.AssessmentAmount.RoundUp(0)
                    };
                    var assessmentRemaingPaymentAmount = assessmentPaymentMapping.AssessmentAmount;
                    var paymentDetails = assessmentPaymentMapping.PaymentDetails;
                    if (assessmentRemaingPaymentAmount > 0)
                        foreach (var payment in _payerPayments.Where(x => x.AmountRemaining > 0).OrderBy(x => x.PaymentDate))
                        {
                            // Payments dated before the highest tax year minus 2 are skipped here
                            // too.
                            var assessmentPaymentStartYearTimeLine = _payerAssessments.OrderByDescending(x => x.TaxYear).FirstOrDefault().TaxYear + 1 - 3;
                            if (assessmentPaymentStartYearTimeLine <= payment.PaymentDate.Year)
                            {
                                // Negative means this payment is used up and the assessment still
                                // owes the absolute value; zero or positive means it is settled,
                                // and PaymentBalance keeps the surplus.
                                var amountPaymentBalance = payment.AmountRemaining.ToDecimalOrDefault() - assessmentRemaingPaymentAmount;
                                var paymentDetail = new AssessmentPaymentDetails()
                                {
                                    SequenceNo = ++sequenceNo,
                                    PaymentRefNumber = payment.PaymentReferenceNumber,
                                    PaymentId = payment.PaymentId,
                                    ReceiptNo = payment.ReceiptNo,
                                    AssessmentAmount = assessmentRemaingPaymentAmount,
                                    AssessmentBalance = amountPaymentBalance >= 0 ? 0 : Math.Abs(amountPaymentBalance),
                                    PaymentAmount = payment.AmountRemaining, //remaing calculated
                                    PaymentBalance = amountPaymentBalance >= 0 ? amountPaymentBalance : 0, // remaing calculated
                                    TccApplicationId = tccApplicationId
                                };
                                var paymentDetailsAmountNormalised = amountPaymentBalance >= 0 ? assessmentRemaingPaymentAmount : payment.AmountRemaining;
                                payment.AmountUsed += paymentDetailsAmountNormalised;
                                payment.AmountRemaining = payment.AmountRemaining - paymentDetailsAmountNormalised;
                                assessmentRemaingPaymentAmount = amountPaymentBalance >= 0 ? 0 : Math.Abs(amountPaymentBalance);
                                paymentDetails.Add(paymentDetail);
                                if (assessmentRemaingPaymentAmount <= 0)
                                    break;
                            }
                        }
                    if (assessmentRemaingPaymentAmount > 0)
                    {
                        // Reports the first year that payments couldn't cover, with the amount
                        // outstanding.
                        response.StatusMessage = $"Insufficient Payments. Assessment Balance for {assessment.AssessmentNo} = {assessmentRemaingPaymentAmount:n2}";
                        return response;
                    }
                    if (assessmentRemaingPaymentAmount <= 0)
                    {
                        assessmentPaymentMapping.PaymentDetails = paymentDetails;
                        mapping.Add(assessmentPaymentMapping);
                    }
                    else
                    {
                        response.StatusMessage = $"Auto-calculation has encounter an error {assessmentRemaingPaymentAmount:n2}";
                        return response;
                    }
                }
            }


            // Reached only when every assessment was settled; the mappings come back in tax-year
            // order.
            response.Status = true;
            response.ResponseObject = mapping;
            return response;
        }
    }
}
