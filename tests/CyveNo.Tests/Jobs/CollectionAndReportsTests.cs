/*
 * Drives the collection, assessment and reports controllers through WebTestContext and checks
 * their replies against rows read back with CyveNoSuiteDataContext. Payment notifications are
 * posted as PaymentNotificationRequest batches built with Payment. The ledgers and normalised
 * payments are then queried directly, and the grid endpoints are read through Rows. Other tests
 * first seed deduction rows or an assessment, then query tax history or render a report through
 * the reports endpoint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Web.Http.Results;
using CyveNo.Controllers;
using CyveNo.Core.Domain;
using CyveNo.Core.Domain.Dto;
using CyveNo.Data;
using CyveNo.Models;
using CyveNo.Tests.Web;
using DevExtreme.AspNet.Data.ResponseModel;
using Xunit;

namespace CyveNo.Tests.Jobs
{
    /// <summary>Payment notifications, payment history, tax history and the report service.</summary>
    public class CollectionAndReportsTests
    {
        /// <summary>
        /// Gives a fresh payer to each test instance. Its last ten characters act as the payer id
        /// in payments and in assessment numbers.
        /// </summary>
        private readonly string Payer = ObjectionTests.NewPayer();
        private const string Agent = "DEMOb0000000000000000000000000000002";

        /// <summary>
        /// Each call takes a new reference from a GUID in N format, so repeated runs do not reuse a
        /// PaymentRefNumber.
        /// </summary>
        private static CollectionReportDto Payment(string payerId, DateTime date, decimal amount) => new CollectionReportDto
        {
            PaymentRefNumber = $"PAY-{Guid.NewGuid():N}", PaymentDate = date, PayerName = "Eze Chioma", PayerId = payerId,
            ReceiptNo = "rcpt", Amount = amount, RevenueCode = "pit", RevenueName = "Personal Income Tax"
        };

        /// <summary>
        /// Reads Content through dynamic, so any result type that carries a LoadResult works, then
        /// casts the data items to T. A wrong T makes Cast throw InvalidCastException.
        /// </summary>
        private static List<T> Rows<T>(System.Web.Http.IHttpActionResult result) => ((LoadResult)((dynamic)result).Content).data.Cast<T>().ToList();

        [Fact]
        public async Task Posted_payments_show_in_payment_and_tax_history_once_and_old_ones_are_dropped()
        {
            // Three payments: the payer's today, the id 2000000002's two months back and the
            // payer's four years back. Only the first two are expected to be accepted.
            var payments = new List<CollectionReportDto>
            {
                Payment(Payer.Substring(Payer.Length - 10), DateTime.Today, 40000m), Payment("2000000002", DateTime.Today.AddMonths(-2), 15000m),
                Payment(Payer.Substring(Payer.Length - 10), DateTime.Today.AddYears(-4), 9000m)
            };
            var request = new PaymentNotificationRequest { MerchantCode = "DEMO", Payments = payments };

            // The same batch is posted twice and both replies must match. The ledger counts below
            // must still be one, so a resend may not post twice.
            for (var i = 0; i < 2; i++)
            {
                var result = await WebTestContext.Controller<CollectionController>(null).GetCollectionRecords(request);
                var reply = ((OkNegotiatedContentResult<PaymentNotificationReponse>)result).Content;
                Assert.Equal("DEMO", reply.MerchantCode);
                // The reply must list the first two references in order and leave out the
                // four-year-old payment.
                Assert.Equal(payments.Take(2).Select(x => x.PaymentRefNumber), reply.Payments.Select(x => x.PaymentRefNumber));
                Assert.All(reply.Payments, x => Assert.Equal("Transaction Successful", x.StatusMessage));
            }

            var (payerRef, agentRef, oldRef) = (payments[0].PaymentRefNumber, payments[1].PaymentRefNumber, payments[2].PaymentRefNumber);
            using (var context = new CyveNoSuiteDataContext())
            {
                Assert.Equal(1, context.GeneralLedgers.Count(x => x.ReferenceNo == payerRef));
                // The payment made under id 2000000002 must be posted to the tax agent ledger of
                // Agent.
                Assert.Equal(1, context.TaxAgentLedgers.Count(x => x.ReferenceNo == agentRef && x.TaxAgentReferenceNumber == Agent));
                // The dropped old payment must not be normalised either.
                Assert.False(context.PaymentNormalisations.Any(x => x.PaymentReferenceNumber == oldRef));
            }

            // A later payment of the agent's carries the agent's balance on.
            await WebTestContext.Controller<CollectionController>(null).GetCollectionRecords(new PaymentNotificationRequest
                { MerchantCode = "DEMO", Payments = new List<CollectionReportDto> { Payment("2000000002", DateTime.Today.AddMonths(-1), 5000m) } });
            using (var context = new CyveNoSuiteDataContext())
            {
                var agentLedger = context.TaxAgentLedgers.Where(x => x.TaxAgentReferenceNumber == Agent).OrderBy(x => x.LedgerId).ToList();
                // The newest row by LedgerId must hold a Balance equal to credit minus debit
                // summed over all the agent's rows, with nulls read as zero. If the only rows were
                // credits of 15000 and 5000, the last Balance would be 20000.
                Assert.Equal(agentLedger.Sum(x => x.Credit.GetValueOrDefault() - x.Debit.GetValueOrDefault()), agentLedger.Last().Balance);
            }

            // The flag is true for this payer lookup and false for the agent lookup below. The
            // payer's list must not contain the agent's payment.
            var paid = Rows<PaymentNormDto>(WebTestContext.Controller<CollectionController>().GetCollectionByUtin(new DataSourceLoadOptions(), true, Payer));
            Assert.Equal(40000m, paid.Single(x => x.PaymentReferenceNumber == payerRef).Amount);
            Assert.DoesNotContain(paid, x => x.PaymentReferenceNumber == agentRef);
            var agentPaid = Rows<PaymentNormDto>(WebTestContext.Controller<CollectionController>().GetCollectionByUtin(new DataSourceLoadOptions(), false, Agent));
            Assert.Contains(agentPaid, x => x.PaymentReferenceNumber == agentRef);

            // The payer's accepted payment must appear in self-employed tax history as a credit of
            // 40000.
            var history = Rows<TaxHistoryAccountDetails>(WebTestContext.Controller<AssessmentController>().GetTaxHistoryForSelfEmployed(new DataSourceLoadOptions(), Payer));
            Assert.Equal(40000m, history.Single(x => x.ReferenceNo == payerRef).Credit);
        }

        [Fact]
        public async Task Payments_for_an_unknown_merchant_are_refused()
        {
            // A merchant code that is not known must be refused with 401 and a plain text message.
            var request = new PaymentNotificationRequest { MerchantCode = "NOPE", Payments = new List<CollectionReportDto> { Payment("1000000002", DateTime.Today, 1m) } };
            var result = (NegotiatedContentResult<string>)await WebTestContext.Controller<CollectionController>(null).GetCollectionRecords(request);
            Assert.Equal(HttpStatusCode.Unauthorized, result.StatusCode);
            Assert.Equal("Unknown Merchant", result.Content);
        }

        [Fact]
        public void Employed_tax_history_lists_the_payers_paye_deductions()
        {
            // A unique reference keeps this test's rows apart from rows left by earlier runs.
            var reference = $"PAYE/2000000001/{Guid.NewGuid():N}";
            using (var context = new CyveNoSuiteDataContext())
            {
                // Both payers share the reference, so the checks below show that the history is
                // filtered by payer and not by reference alone.
                foreach (var payer in new[] { "DEMOa0000000000000000000000000000003", "DEMOa0000000000000000000000000000004" })
                    context.EmployeeMonthlyDeductionAccounts.Add(new EmployeeMonthlyDeductionAccount
                    {
                        MerchantId = 1, TaxPayerReferenceNumber = payer, TaxAgentReferenceNumber = "DEMOb0000000000000000000000000000001", PeriodID = 6,
                        MonthId = 3, Amount = 21000m, Narration = "March 2026 PAYE Deductions", ReferenceNo = reference, CreatedBy = "Test", CreatedDate = DateTime.Now
                    });
                context.SaveChanges();
            }

            var history = Rows<TaxHistoryAccountDetails>(WebTestContext.Controller<AssessmentController>().GetTaxHistoryForEmployed(new DataSourceLoadOptions(), "DEMOa0000000000000000000000000000003"));
            var row = history.Single(x => x.ReferenceNo == reference);
            Assert.True(row.LedgerId > 0);
            Assert.Equal(21000m, row.Credit);
            Assert.All(history, x => Assert.Equal("DEMOa0000000000000000000000000000003", x.TaxPayerReferenceNumber));
        }

        [Fact]
        public void The_report_service_renders_the_notice_of_an_assessment()
        {
            // The assessment number is built as payer id, year and count joined by slashes, and
            // the rendered notice must contain it.
            var assessment = new Assessment
            {
                MerchantId = 1, AssessmentDate = DateTime.Now, AssessmentYear = 2024, AssessmentCount = 1, AssessmentNo = $"{Payer.Substring(Payer.Length - 10)}/2024/1",
                TaxPayerReferenceNumber = Payer, PeriodID = 4, Months = 12, GrossIncome = 2400000m, TaxPayable = 190000m, NetPayable = -190000m, TransactionId = Guid.NewGuid(),
                CreatedBy = "Test", CreatedDate = DateTime.Now, RegMode = "TO", RevenueOfficeId = 1, MaxApprovalCount = 1, IsValid = true
            };
            using (var context = new CyveNoSuiteDataContext())
            {
                context.Assessments.Add(assessment);
                context.SaveChanges();
            }

            var html = Render(typeof(CyveNo.ReportLibrary.TaxReturns.AssessmentNotice).AssemblyQualifiedName, assessment.TransactionId);
            Assert.Contains(assessment.AssessmentNo, html);
            Assert.Contains("Eze Test", html);
            // A random transaction id matches no assessment, so the notice must render its
            // empty-data text.
            Assert.Contains("No data.", Render(typeof(CyveNo.ReportLibrary.TaxReturns.AssessmentNotice).AssemblyQualifiedName, Guid.NewGuid()));
        }

        /// <summary>
        /// Sets up the request URI before calling Render, which takes no arguments and reads the
        /// report type and parameters from the query string. The type name is escaped because
        /// assembly-qualified names contain commas and spaces.
        /// </summary>
        private static string Render(string report, Guid transactionId)
        {
            var controller = WebTestContext.Controller<ReportsController>(null);
            controller.Request.RequestUri = new Uri("http://127.0.0.1/api/reports/render?report=" + Uri.EscapeDataString(report) +
                                                    "&ParamMerchantCode=DEMO&ParamTransactionId=" + transactionId);
            var response = controller.Render();
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            // Blocks on the content read, since this helper is synchronous.
            return response.Content.ReadAsStringAsync().Result;
        }
    }
}
