/*
 * Resets or reassigns the AmountUsed on a taxpayer's normalised payment records.
 * ProcessAssessmentPaymentMappingForReversal loads the payer's available payments and valid
 * assessments. It then looks up preceding assessments for the year before the third most recent
 * assessment, and compares the earliest one's tax payable with the payments made in its year. When
 * there is no such assessment or it is fully paid, recent payments are reset to zero; when it is
 * short, the shortfall is charged against payments oldest first and the rest are reset.
 * ProcessAssessmentPaymentMappingForReversalV2 instead hands the reversal to
 * ReversedTaxPaymentNormalisation for one application.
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


namespace CyveNo.Data.Entity
{
    public static partial class ContextExtensions
    {

        /// <summary>
        /// Returns a StatusMessage and leaves Status as constructed when the payer has no available
        /// payments or no valid assessments; otherwise Status becomes true once any record is
        /// changed and saved, and SaveChanges runs after each change.
        /// </summary>
        public static CyveNoResponse<List<AssessmentPaymentMapping>> ProcessAssessmentPaymentMappingForReversal(this CyveNoSuiteDataContext context, int merchantId, string taxPayerReferenceNumber, string userInfo)
        {
            var cyveNoResult = new CyveNoResponse<List<AssessmentPaymentMapping>>();
            var payerPayments = GetPayerAvailablePaymentsForTccReversal(context, merchantId, taxPayerReferenceNumber);
            if (!payerPayments.Any())
            {
                cyveNoResult.StatusMessage = "No available payments found :: " + taxPayerReferenceNumber;
                return cyveNoResult;
            }

            var assessmentPyamentMappings = new List<AssessmentPaymentMapping>();

            // Only the year of the latest payment is used: if the latest payment falls in year Y,
            // yearBefore is Y-1, and that year's record is charged first in the shortfall branch.
            var max = payerPayments.OrderByDescending(x => x.PaymentDate.Year).Take(1).Last();

            int thisYear = max.PaymentDate.Year;
            int yearBefore = thisYear - 1;

            var _assessmentListA = context.GetAllValidAssessmentsForTccProcessing(merchantId, taxPayerReferenceNumber).ToList();
            if (!_assessmentListA.Any())
            {
                cyveNoResult.StatusMessage = "No valid assessments found :: " + taxPayerReferenceNumber;
                return cyveNoResult;
            }

            var assessmentsByDateAsc = _assessmentListA.OrderBy(x => x.AssessmentYear);
            var assessmentsByDateDesc = _assessmentListA.OrderByDescending(x => x.AssessmentYear);
            // Take(3).Last() gives the third newest assessment, or the oldest one when fewer than
            // three exist. With assessments for years Y, Y-1, Y-2 and Y-3 the target is Y-3; with
            // only Y and Y-1 it is Y-2.
            var targetYear = assessmentsByDateDesc.Take(3).Last().AssessmentYear - 1;
            var preceedingAssessment = context.GetPreceedingAssessment(merchantId, taxPayerReferenceNumber, targetYear).ToList();


            // ToList never returns null, so only the empty check matters. With no preceding
            // assessment, every positive payment whose year is today's year minus 3 or later has
            // its record's AmountUsed reset to zero.
            if (preceedingAssessment == null || preceedingAssessment.Count == 0)
            {
                foreach (var paymentDto in payerPayments.Where(x => x.Amount > 0).OrderBy(x => x.PaymentDate))
                {
                    if (DateTime.Today.Year - 3 <= paymentDto.PaymentDate.Year)
                    {
                        // The record is matched by payment year, not by reference, so the first
                        // normalised record of that year is taken and several payments in one year
                        // reset the same record.
                        var ogPayment = context.PaymentNormalisations.Where(x => x.TaxPayerReferenceNumber == taxPayerReferenceNumber && x.MerchantId == merchantId && x.PaymentDate.Year == paymentDto.PaymentDate.Year).ToList().FirstOrDefault();
                        ogPayment.AmountUsed = 0m;
                        context.SaveChanges();
                        cyveNoResult.Status = true;
                    }
                }
                return cyveNoResult;
            }

            if (preceedingAssessment != null && preceedingAssessment.Count > 0)
            {
                var sortt = assessmentsByDateAsc.Take(4);

                // The earliest-year preceding assessment decides between a full reset and charging
                // a shortfall.
                var getTheLeastAssessment = preceedingAssessment.OrderBy(x => x.AssessmentYear).Take(1).FirstOrDefault();

                if (getTheLeastAssessment != null)
                {
                    var vLst = getTheLeastAssessment.TaxPayable;

                    // Sums every available payment dated in that assessment's year. Example: tax
                    // payable 1000 with payments of 300 and 100 in that year gives 400, so the
                    // shortfall branch runs with topUp 600.
                    var geTPAmount = payerPayments.Where(x => x.PaymentDate.Year == getTheLeastAssessment.AssessmentYear).OrderBy(x => x.PaymentDate.Year).Sum(x => x.Amount);

                    // Payments at or above the payable amount, including an exact match, leave
                    // nothing owed, so each recent positive payment, matched by its reference
                    // number, is reset to zero; a missing record is skipped but SaveChanges still
                    // runs.
                    if (geTPAmount >= vLst)
                    {
                        foreach (var paymentDto in payerPayments.Where(x => x.Amount > 0).OrderBy(x => x.PaymentDate))
                        {
                            if (DateTime.Today.Year - 3 <= paymentDto.PaymentDate.Year)
                            {
                                var ogPayment = context.PaymentNormalisations.Where(x => x.TaxPayerReferenceNumber == taxPayerReferenceNumber && x.MerchantId == merchantId && x.PaymentReferenceNumber == paymentDto.PaymentReferenceNumber).ToList().FirstOrDefault();
                                if (ogPayment != null)
                                {
                                    ogPayment.AmountUsed = 0m;
                                }
                                context.SaveChanges();
                                cyveNoResult.Status = true;
                            }
                        }
                        return cyveNoResult;
                    }
                    else if (vLst > geTPAmount)
                    {
                        // topUp is the unpaid part of the assessment. dimDim carries what is still
                        // to charge through the loop and turns negative once a payment has more
                        // than enough. thisIsIn marks that the shortfall is covered, and someNo
                        // counts processed payments minus those without a normalised record.
                        var topUp = vLst - geTPAmount;

                        var someNo = 0;
                        
                        decimal dimDim = 0m;

                        var thisIsIn = false;

                        int cI = 0;

                        // The first normalised record in the year before the latest payment year
                        // is charged first. Example: topUp 600 against a 900 payment sets
                        // AmountUsed to 600; against a 250 payment it sets 250. When the amount
                        // equals topUp, neither branch runs.
                        var ogPreceedingPayment = context.PaymentNormalisations.Where(x => x.TaxPayerReferenceNumber == taxPayerReferenceNumber && x.MerchantId == merchantId && x.PaymentDate.Year == yearBefore).ToList().FirstOrDefault();
                        
                        if (ogPreceedingPayment != null && ogPreceedingPayment.Amount > topUp)
                        {
                            ogPreceedingPayment.AmountUsed = topUp.ToDecimalOrDefault(0m);
                            context.SaveChanges();
                            cyveNoResult.Status = true;
                        }

                        if (ogPreceedingPayment != null && topUp > ogPreceedingPayment.Amount)
                        {
                            ogPreceedingPayment.AmountUsed = ogPreceedingPayment.Amount.ToDecimalOrDefault(0m);
                            context.SaveChanges();
                            cyveNoResult.Status = true;
                        }

                        // Every branch below requires geTPAmount to be zero, so when some payment
                        // exists in the assessment year the loop only advances its counters.
                        // Otherwise payments are taken oldest first in three stages: the first
                        // takes the shortfall, the following ones take what remains, and once it
                        // is covered the rest are reset to zero.
                        foreach (var paymentDto in payerPayments.Where(x => x.Amount > 0).OrderBy(x => x.PaymentDate))
                        {
                            someNo++;
                            cI++;

                            if (DateTime.Today.Year - 3 <= paymentDto.PaymentDate.Year)
                            {
                                // First stage. Example with topUp 600: a 250 payment gets
                                // AmountUsed 250 and leaves dimDim 350 for the next payment. A 900
                                // payment gets 600, dimDim becomes -300, and thisIsIn is set so
                                // later payments are zeroed. A payment equal to topUp matches
                                // neither branch and is left unchanged.
                                if (geTPAmount == 0m && dimDim <= 0m && thisIsIn == false)
                                {
                                    var paymentToUse = context.PaymentNormalisations.Where(x => x.TaxPayerReferenceNumber == taxPayerReferenceNumber && x.MerchantId == merchantId && x.PaymentReferenceNumber == paymentDto.PaymentReferenceNumber).ToList().FirstOrDefault();

                                    if (paymentToUse != null)
                                    {
                                        if (paymentToUse.Amount > topUp)
                                        {
                                            paymentToUse.AmountUsed = topUp;
                                            context.SaveChanges();
                                            cyveNoResult.Status = true;
                                            dimDim = topUp - paymentToUse.Amount.ToDecimalOrDefault(0m);
                                            thisIsIn = true;
                                            continue;
                                        }
                                        else if (topUp > paymentToUse.Amount)
                                        {
                                            paymentToUse.AmountUsed = paymentToUse.Amount;
                                            context.SaveChanges();
                                            cyveNoResult.Status = true;
                                            dimDim = topUp - paymentToUse.Amount.ToDecimalOrDefault(0m);
                                            thisIsIn = false;
                                            continue;
                                        }
                                    }
                                    else
                                    {
                                        // A payment with no normalised record is not counted in
                                        // someNo, which the last stage compares with the payment
                                        // total.
                                        someNo--;
                                        thisIsIn = false;
                                        continue;
                                    }
                                }

                                // Second stage, while a remainder is still owed. Example: dimDim
                                // 350 and a 500 payment give AmountUsed 350, dimDim -150 and
                                // thisIsIn true. A 200 payment, when 350 exceeds its current
                                // AmountUsed, gets AmountUsed 200 and leaves dimDim 150 for the
                                // next payment.
                                if (geTPAmount == 0m && someNo > 0 && dimDim > 0m && thisIsIn == false)
                                {
                                    if (DateTime.Today.Year - 3 > paymentDto.PaymentDate.Year)
                                    {
                                        continue;
                                    }

                                    var paymentToUse = context.PaymentNormalisations.Where(x => x.TaxPayerReferenceNumber == taxPayerReferenceNumber && x.MerchantId == merchantId && x.PaymentReferenceNumber == paymentDto.PaymentReferenceNumber).ToList().FirstOrDefault();

                                    if (paymentToUse == null)
                                    {
                                        someNo--; ;
                                        thisIsIn = false;
                                        continue;
                                    }

                                    if (paymentToUse.Amount > dimDim)
                                    {
                                        paymentToUse.AmountUsed = dimDim;
                                        context.SaveChanges();
                                        cyveNoResult.Status = true;
                                        dimDim = dimDim - paymentToUse.Amount.ToDecimalOrDefault(0m);
                                        thisIsIn = true;
                                        continue;
                                    }
                                    else if (dimDim > paymentToUse.AmountUsed)
                                    {
                                        paymentToUse.AmountUsed = paymentToUse.Amount;
                                        context.SaveChanges();
                                        cyveNoResult.Status = true;
                                        dimDim = dimDim - paymentToUse.Amount.ToDecimalOrDefault(0m);
                                        thisIsIn = false;
                                        continue;
                                    }

                                }

                                // Third stage, once the shortfall is covered: each remaining
                                // recent payment has AmountUsed reset to zero. The loop stops
                                // early when someNo reaches the count of all available payments,
                                // and that count also includes the non-positive payments the loop
                                // filters out.
                                if (geTPAmount == 0m && someNo > 0 && dimDim <= 0m)
                                {
                                    if (thisIsIn == true)
                                    {
                                        // last payments or remaining
                                        if (DateTime.Today.Year - 3 > paymentDto.PaymentDate.Year)
                                        {
                                            continue;
                                        }

                                        var paymentToUse = context.PaymentNormalisations.Where(x => x.TaxPayerReferenceNumber == taxPayerReferenceNumber && x.MerchantId == merchantId && x.PaymentReferenceNumber == paymentDto.PaymentReferenceNumber).ToList().FirstOrDefault();

                                        if (paymentToUse != null)
                                        {
                                            paymentToUse.AmountUsed = 0m;
                                            context.SaveChanges();
                                            cyveNoResult.Status = true;

                                            dimDim = 0m;
                                            thisIsIn = true;

                                            if (someNo == payerPayments.Count)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                }
                            }

                            continue;

                        }
                        return cyveNoResult;
                    }
                }
                else 
                {
                    // Here the record is matched by exact payment date rather than by reference or
                    // year.
                    foreach (var paymentDto in payerPayments.Where(x => x.Amount > 0).OrderBy(x => x.PaymentDate))
                    {
                        if (DateTime.Today.Year - 3 <= paymentDto.PaymentDate.Year)
                        {
                            var ogPayment = context.PaymentNormalisations.Where(x => x.TaxPayerReferenceNumber == taxPayerReferenceNumber && x.MerchantId == merchantId && x.PaymentDate == paymentDto.PaymentDate).ToList().FirstOrDefault();
                            ogPayment.AmountUsed = 0m;
                            context.SaveChanges();
                            cyveNoResult.Status = true;
                        }
                    }
                }
                 
                return cyveNoResult;
            }
            return cyveNoResult;
        }

        /// <summary>
        /// Only checks that the payer has available payments; merchantId and
        /// taxPayerReferenceNumber serve nothing else. The reversal itself is done by
        /// ReversedTaxPaymentNormalisation for the given application. Changes are saved and Status
        /// set to true only when it returns a value above zero.
        /// </summary>
        public static CyveNoResponse<List<AssessmentPaymentMapping>> ProcessAssessmentPaymentMappingForReversalV2(this CyveNoSuiteDataContext context, int merchantId, string taxPayerReferenceNumber, long? tccApplicationId,string userInfo = null, string reason = null)
        {
            var cyveNoResult = new CyveNoResponse<List<AssessmentPaymentMapping>>();
            var payerPayments = GetPayerAvailablePaymentsForTccReversal(context, merchantId, taxPayerReferenceNumber);
            if (!payerPayments.Any())
            {
                cyveNoResult.StatusMessage = "No available payments found :: " + taxPayerReferenceNumber;
                return cyveNoResult;
            }

            var reversalResult = context.ReversedTaxPaymentNormalisation(tccApplicationId, userInfo, reason);
            if (reversalResult > 0)
            {
                context.SaveChanges();
                cyveNoResult.Status = true;
            }

            return cyveNoResult;
        }
    }
}
