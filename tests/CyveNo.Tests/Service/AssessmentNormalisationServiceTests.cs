/*
 * Checks that a payment is matched to a payer's approved assessments. Three approved assessments
 * for a fixed payer are saved and posted to the general ledger, and a payment for that payer's
 * UTIN is then recorded through EntityManager. After that, AssessmentNormalisationService.Run is
 * expected to leave at least one TaxPaymentAssessments row for the payer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CyveNo.Core.Domain;
using CyveNo.Core.Domain.Dto;
using CyveNo.Data;
using CyveNo.Data.Entity;
using CyveNo.Service.Assessments;
using Xunit;

namespace CyveNo.Tests.Service
{
    public class AssessmentNormalisationServiceTests
    {
        /// <summary>
        /// The payer reference is fixed, so every run adds rows to the same payer.
        /// </summary>
        private const string Payer = "DEMOa0000000000000000000000000000001";

        /// <summary>
        /// Each assessment number carries a new GUID, so repeated runs never produce the same
        /// assessment number.
        /// </summary>
        private static Assessment Approved(int year, int periodId) => new Assessment
        {
            MerchantId = 1, AssessmentDate = DateTime.Now, AssessmentYear = year, AssessmentCount = 1,
            AssessmentNo = $"1000000001/{year}/{Guid.NewGuid():N}", TaxPayerReferenceNumber = Payer, PeriodID = periodId, Months = 12,
            GrossIncome = 1000000m, TaxPayable = 10000m, TransactionId = Guid.NewGuid(), CreatedBy = "Test", CreatedDate = DateTime.Now,
            RegMode = "TO", RevenueOfficeId = 1, MaxApprovalCount = 1, ApprovalCount = 1, IsValid = true, IsValidated = true, IsApproved = true
        };

        [Fact]
        public async Task A_payment_is_matched_to_the_payers_three_approved_assessments()
        {
            using (var context = new CyveNoSuiteDataContext())
            {
                // Together the three assessments carry 30000 payable, which is less than the 50000
                // payment.
                var assessments = new List<Assessment> { Approved(2024, 4), Approved(2025, 5), Approved(2026, 6) };
                context.Assessments.AddRange(assessments);
                // The assessments are posted to the ledger as employed income before the single
                // SaveChanges writes everything.
                context.PostToGeneralLedger(assessments.MapToGeneralLedgerDto("Test", payerType: PayerType.Employed));
                context.SaveChanges();
            }

            using (var entityManager = new EntityManager("DEMO"))
            {
                var paid = await entityManager.InsertAndUpdatePaymentsAsync(new PaymentNotificationRequest
                {
                    MerchantCode = "DEMO",
                    Payments = new List<CollectionReportDto>
                    {
                        new CollectionReportDto
                        {
                            // PayerId matches the UTIN at the start of each assessment number.
                            PaymentRefNumber = $"PAY-{Guid.NewGuid():N}", PaymentDate = DateTime.Today, PayerName = "Okon Adebayo",
                            PayerId = "1000000001", ReceiptNo = "RCPT-1", Amount = 50000m, RevenueCode = "PIT", RevenueName = "Personal Income Tax"
                        }
                    }
                });
                Assert.True(paid.Status, paid.StatusMessage);
            }

            new AssessmentNormalisationService().Run();

            using (var context = new CyveNoSuiteDataContext())
            {
                Assert.True(context.TaxPaymentAssessments.Any(x => x.TaxPayerReferenceNumber == Payer));
            }
        }
    }
}
