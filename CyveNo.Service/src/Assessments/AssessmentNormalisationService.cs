/*
 * Allocates each payer's available payments to their outstanding tax assessments and posts the
 * results, one merchant at a time. Run loads the available assessment records and groups them by
 * MerchantId. For each group it replaces the shared _entityManager field with a manager bound to
 * that merchant, so ProcessMappingSingle must run only after that assignment. Each group is
 * validated, narrowed to valid payers, matched against payments and posted, and failures are
 * logged rather than thrown back. Payments are used oldest first, and their remaining amounts are
 * reduced in place as they are consumed.
 */
using System.Collections.Generic;
using System.Linq;
using GalriNo.Extensions;
using CyveNo.Core.Domain;
using CyveNo.Core.Domain.Dto;
using CyveNo.Core.Extensions;
using CyveNo.Core.Logging;
using CyveNo.Data.Entity;

namespace CyveNo.Service.Assessments
{
    public class AssessmentNormalisationService : CyveNoServiceBase
    {
        public AssessmentNormalisationService()
        {
            ServiceName = "AssessmentNormalisationService";
        }

        public void Run()
        {
            CyveNoLog.Log.Info("Job Started :: " + ServiceName);
            // The static call runs before any merchant-specific manager exists, and its result can
            // hold records for several merchants, which is why they are grouped below.
            var payerAssessments = EntityManager.GetAvailableAssessments();
            CyveNoLog.Log.Info($"{payerAssessments.Count} record(s) to be processed");
            if (payerAssessments.Any())
            {
                ProcessPayerAssessmentNormalisation(payerAssessments);
            }
        }

        private void ProcessPayerAssessmentNormalisation(List<PayerVwAssessments> payerAssessments)
        {
            // Grouping by MerchantId lets every record of one merchant go through a single
            // EntityManager; Select(grp => grp) passes each group through unchanged.
            var assessmentsGroupedByApplicationOwner =
                payerAssessments.GroupBy(a => a.MerchantId).Select(grp => grp).ToList();
            foreach (var payerAssessment in assessmentsGroupedByApplicationOwner)
            {
                // The returned response is not used here, so outcomes for each merchant exist only
                // in the log.
                ProcessPayerAssessmentNormalisation(payerAssessment.Key, payerAssessment.ToList());
            }
        }

        private CyveNoResponse ProcessPayerAssessmentNormalisation(int merchantId,
            List<PayerVwAssessments> payerAssessments)
        {
            var response = new CyveNoResponse();
            // This overwrites the field that ProcessMappingSingle reads, so the mapping calls
            // below go through this merchant's manager.
            _entityManager = new EntityManager(merchantId);
            CyveNoLog.Log.Info($"{ServiceName} :: For {_entityManager.GetMerchant.MerchantCode} - {_entityManager.GetMerchant.MerchantName}");
            var validityResponses =
                payerAssessments.Select(x => _entityManager.ValidateAssessmentPayment(x)).ToList();
            CyveNoLog.Log.Debug(validityResponses);
            var validPayers = validityResponses
                .Where(x => x.Status)
                .ToList();
            CyveNoLog.Log.Info($"{validPayers.Count} valid payer records is available for further processing for {_entityManager.GetMerchant.MerchantName}");
            if (!validPayers.Any())
            {
                response.StatusMessage = "No Valid Payer is available for " + _entityManager.GetMerchant.MerchantName;
                return response;
            }

            // Keeps only records whose TaxPayerReferenceNumber matches a valid response's
            // ReferenceNumber; for example, with valid references A and C, a record for B is
            // dropped here.
            payerAssessments = payerAssessments.Where(x => validPayers.Select(a => a.ReferenceNumber).Contains(x.TaxPayerReferenceNumber)).ToList();
            var mappingResponses = ProcessMapping(payerAssessments);
            // A failed mapping does not stop the run: it is logged and left out of posting.
            if (mappingResponses.Any(x => !x.Status))
            {
                CyveNoLog.Log.Warn($"{mappingResponses.Count(x => !x.Status)} payer records automapped not successful");
                CyveNoLog.Log.Warn(mappingResponses.Where(x => !x.Status));
            }

            var successfulMappingResponse = mappingResponses.Where(x => x.Status).ToList();
            CyveNoLog.Log.Info($"{successfulMappingResponse.Count} payer records automapped successfully");

            // Each successful response carries the payer record with AssessmentPaymentMappings
            // filled in, and only these records are posted.
            payerAssessments = successfulMappingResponse.Select(x => x.ResponseObject).ToList();
            var postResponses = payerAssessments.Select(_entityManager.ProcessTaxPaymentAssessment).ToList();
            CyveNoLog.Log.Info(postResponses);
            return response;
        }

        private List<CyveNoResponse<PayerVwAssessments>> ProcessMapping(List<PayerVwAssessments> payerAssessments)
        {
            return payerAssessments.Select(ProcessMappingSingle).ToList().ToList();
        }

        private CyveNoResponse<PayerVwAssessments> ProcessMappingSingle(PayerVwAssessments payerAssessment)
        {
            var response = new CyveNoResponse<PayerVwAssessments>();
            // The list is fetched once per payer and changed below, so all of that payer's
            // assessments draw on the same shrinking amounts.
            var payerAvailablePayments =
                _entityManager.GetPayerAvailablePayments(payerAssessment.TaxPayerReferenceNumber);
            // With no payments, Status is left untouched and the message names the payer
            // reference.
            if (!payerAvailablePayments.Any())
            {
                response.StatusMessage = "No available payments found :: " +
                                         payerAssessment.TaxPayerReferenceNumber;
                return response;
            }

            CyveNoLog.Log.Debug(payerAvailablePayments);
            var assessmentPaymentMappings = new List<AssessmentPaymentMapping>();
            // The counter is shared by all of the payer's assessments, so SequenceNo keeps
            // counting across them; for example, two details for the first assessment and one for
            // the second are numbered 1, 2 and 3.
            var sequenceNo = 0;
            // The oldest tax year goes first, so earlier assessments get the first claim on
            // payments. An empty Assessments list leaves Status and ResponseObject unset by this
            // method.
            foreach (var pAssessments in payerAssessment.Assessments.OrderBy(x => x.TaxYear))
            {
                var aPayMapping = new AssessmentPaymentMapping
                {
                    AssessmentId = pAssessments.AssessmentId,
                    AssessmentNo = pAssessments.AssessmentNo,
                    TaxYear = pAssessments.TaxYear,
                    AssessmentAmount = pAssessments.AssessmentAmount.RoundUp()
                };

                var remainingBalance = aPayMapping.AssessmentAmount;
                var paymentDetails = aPayMapping.PaymentDetails;

                // Payments with nothing left are skipped, and the rest are used from the earliest
                // PaymentDate; an amount of zero skips allocation and counts as covered.
                if (remainingBalance > 0)
                    foreach (var payment in payerAvailablePayments.Where(x => x.AmountRemaining > 0)
                                 .OrderBy(x => x.PaymentDate))
                    {
                        if (remainingBalance <= 0) break;
                        // A payment dated in a year before the assessment's tax year is not used
                        // for it; for example, a payment from the year before the tax year is
                        // skipped.
                        if (pAssessments.TaxYear > payment.PaymentDate.Year) continue;
                        // Worked example: an assessment of 1000 and payment A with 600 remaining
                        // give closingBalance -400, so A is used up and 400 carries over. Payment
                        // B with 1000 remaining then gives 600, so 400 is used and B keeps 600.
                        var closingBalance = payment.AmountRemaining.ToDecimalOrDefault() - remainingBalance;
                        var paymentDetail = new AssessmentPaymentDetails
                        {
                            SequenceNo = ++sequenceNo,
                            PaymentRefNumber = payment.PaymentReferenceNumber,
                            PaymentId = payment.PaymentId,
                            ReceiptNo = payment.ReceiptNo,
                            AssessmentAmount = remainingBalance,
                            AssessmentBalance = closingBalance >= 0 ? 0 : System.Math.Abs(closingBalance),
                            PaymentAmount = payment.AmountRemaining,
                            PaymentBalance = closingBalance >= 0 ? closingBalance : 0
                        };
                        // When the payment covers the balance, only the balance is taken;
                        // otherwise the whole remaining payment is taken and the shortfall carries
                        // to the next payment.
                        var amountUsed = closingBalance >= 0 ? remainingBalance : payment.AmountRemaining;
                        payment.AmountUsed += amountUsed;
                        payment.AmountRemaining -= amountUsed;
                        remainingBalance = closingBalance >= 0 ? 0 : System.Math.Abs(closingBalance);
                        paymentDetails.Add(paymentDetail);
                    }

                // Any assessment left unpaid ends this payer with Status false. Later tax years
                // are not mapped, and payments already reduced stay reduced in the in-memory list.
                if (remainingBalance > 0)
                {
                    response.StatusMessage =
                        $"Insufficient Payments. Assessment Balance for {pAssessments.AssessmentNo} = {remainingBalance:n2}";
                    response.Status = false;
                    return response;
                }

                if (remainingBalance <= 0)
                {
                    aPayMapping.PaymentDetails = paymentDetails;
                    assessmentPaymentMappings.Add(aPayMapping);
                    // Status and ResponseObject are refreshed after each covered assessment, so a
                    // fully covered payer returns with every mapping in tax-year order.
                    response.Status = true;
                    payerAssessment.AssessmentPaymentMappings = assessmentPaymentMappings;
                    response.ResponseObject = payerAssessment;
                }
            }

            return response;
        }
    }
}
