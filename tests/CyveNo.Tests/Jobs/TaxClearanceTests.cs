using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using System.Web.Http;
using System.Web.Http.Results;
using CyveNo.Controllers;
using CyveNo.Core.Domain;
using CyveNo.Core.Domain.Dto;
using CyveNo.Core.Domain.ViewModel;
using CyveNo.Data;
using CyveNo.Data.Entity;
using CyveNo.Models;
using CyveNo.Service.Tcc;
using CyveNo.Tests.Web;
using DevExtreme.AspNet.Data.ResponseModel;
using GalriNo.Utilities;
using Hangfire;
using Newtonsoft.Json;
using Xunit;
using static CyveNo.Tests.Web.WebTestContext;

namespace CyveNo.Tests.Jobs
{
    /// <summary>Tax clearance certificates, each test on a payer of its own with approved 2023-2025 assessments.</summary>
    public class TaxClearanceTests : IClassFixture<RemoteServices>
    {

        private static string Payer(params int[] years)
        {
            var id = Guid.NewGuid().ToString("N");
            var prn = "DEMOt" + id.Substring(0, 31);
            var utin = "7" + ((uint)id.GetHashCode() % 1000000000).ToString("D9");
            using (var context = new CyveNoSuiteDataContext())
            {
                context.TaxPayers.Add(new TaxPayer
                {
                    TaxPayerReferenceNumber = prn, PayerUtin = utin, LastName = "Test", FirstName = "Payer" + utin, Email = $"{utin}@demo.example",
                    AddressId = 7, MerchantId = 1, RevenueOfficeId = 1, CreatedBy = "Test", CreatedDate = DateTime.Now, IsActive = true, RegMode = "TO"
                });
                foreach (var year in years.Any() ? years : new[] { 2023, 2024, 2025 })
                {
                    context.Assessments.Add(new Assessment
                    {
                        MerchantId = 1, AssessmentDate = DateTime.Now, AssessmentYear = year, AssessmentCount = 1, AssessmentNo = $"{utin}/{year}/1",
                        TaxPayerReferenceNumber = prn, PeriodID = year - 2020, Months = 12, GrossIncome = 4000000m, TaxPayable = 280000m,
                        TaxPaid = 280000m, NetPayable = 0m, PaymentReceipt = $"R-{utin}-{year}", TransactionId = Guid.NewGuid(), CreatedBy = "Test",
                        CreatedDate = DateTime.Now, RegMode = "TO", RevenueOfficeId = 1, IncomeSourceClassifyId = 1, MaxApprovalCount = 1,
                        ApprovalCount = 1, IsValid = true, IsValidated = true, IsApproved = true, IsFresh = true, IsUploaded = true
                    });
                }
                context.SaveChanges();
            }
            return prn;
        }

        private static dynamic Body(IHttpActionResult result) => ((dynamic)result).Content;

        private static CyveNoResponse Apply(string prn, int periodId = 5) =>
            Body(WebTestContext.Controller<TaxClearanceController>(Officer)
                .ProcessTaxClearanceApplication(new TaxCertificateApplicationDto { ReferenceNumber = prn, PeriodId = periodId }));

        private static long ApplicationId(string prn)
        {
            using (var context = new CyveNoSuiteDataContext())
                return context.TccApplications.Where(x => x.TaxPayerReferenceNumber == prn).Max(x => x.TccApplicationId);
        }

        private static CyveNoResponse Validate(string prn) =>
            Body(WebTestContext.Controller<TaxClearanceController>(Validator).PostTaxClearanceValidationDetails(
                new TaxCertificateApplicationDto { ReferenceNumber = prn, AppId = ApplicationId(prn), Comments = "Paid" }));

        private static CyveNoResponse Decide(string prn, string tccNo, bool approve) =>
            Body(WebTestContext.Controller<TaxClearanceController>(Approver).PostTaxClearancesForApproval(new List<TccApprovalDetails>
                { new TccApprovalDetails { TccNo = tccNo, TaxPayerReferenceNumber = prn, ApprovalStatus = approve, ApprovedBy = "Ayo Approver" } }));

        private static string Issued(string prn)
        {
            Assert.True(Apply(prn).Status);
            return Validate(prn).ResponseObject;
        }

        private static string Approved(string prn)
        {
            var tccNo = Issued(prn);
            Assert.True(Decide(prn, tccNo, true).Status);
            return tccNo;
        }

        private static TaxCertificate Certificate(string tccNo)
        {
            using (var context = new CyveNoSuiteDataContext()) return context.TaxCertificates.Single(x => x.TccNo == tccNo);
        }

        private static string Utin(string prn)
        {
            using (var context = new CyveNoSuiteDataContext()) return context.TaxPayers.Single(x => x.TaxPayerReferenceNumber == prn).PayerUtin;
        }

        private static List<T> Grid<T>(IHttpActionResult result) => ((LoadResult)Body(result)).data.Cast<T>().ToList();

        [Fact]
        public async Task Payer_with_approved_assessments_applies_once_a_period()
        {
            var prn = Payer();
            var ready = await WebTestContext.Controller<TaxClearanceController>(Officer).TaxClearanceRequirementValidation(prn, 5);
            Assert.Equal("Your application is ready for submission", (string)Body(ready).StatusMessage);

            var applied = Apply(prn);
            Assert.True(applied.Status);
            Assert.StartsWith($"{Utin(prn)}/2026/", applied.ResponseObject);
            Assert.StartsWith("Application for Tax Clearance Certificate already exist for", Apply(prn).StatusMessage);
            Assert.Equal("Unknown payer information", Apply("DEMOunknown").StatusMessage);
        }

        [Fact]
        public void Validation_issues_the_certificate_number_and_needs_the_periods_assessment()
        {
            var prn = Payer();
            Assert.True(Apply(prn).Status);
            var pending = Grid<TaxClearanceApplicationViewModel>(WebTestContext.Controller<TaxClearanceController>(Validator)
                .TaxClearanceValidateApplication(new DataSourceLoadOptions()));
            Assert.Contains(pending, x => x.TaxPayerReferenceNumber == prn);

            var validated = Validate(prn);
            Assert.True(validated.Status, validated.StatusMessage);
            Assert.StartsWith($"12{DateTime.Now:yy}{DateTime.Now.DayOfYear:D3}", validated.ResponseObject);
            var certificate = Certificate(validated.ResponseObject);
            Assert.Null(certificate.IsApproved);
            Assert.Equal(new DateTime(2026, 12, 31), certificate.ExpiryDate);

            var early = Payer(2024, 2025);
            Assert.True(Apply(early, 3).Status);
            Assert.Equal($"Unable to find any valid assessment for [UTIN = {Utin(early)} ], Please contact the administrator.", Validate(early).StatusMessage);
        }

        [Fact]
        public void Application_details_show_the_three_years_and_the_queues_reach_the_granted_staff()
        {
            var prn = Payer();
            Assert.True(Apply(prn).Status);
            var details = (CyveNoResponse<TaxClearanceApplicationDetailsViewModel>)Body(WebTestContext.Controller<TaxClearanceController>(Validator)
                .GetTaxClearanceValidationDetails(prn, ApplicationId(prn)));
            Assert.Equal(new[] { 2023, 2024, 2025 }, details.ResponseObject.Assessments.Select(x => x.AssessmentYear).OrderBy(x => x));

            using (var entityManager = new EntityManager("DEMO"))
            {
                Assert.Contains(entityManager.GetPendingNotification(3), x => x.NotificationType == TssNotificationTypeEnum.TccApplicationChecker);
                Validate(prn);
                Assert.Contains(entityManager.GetPendingNotification(4), x => x.NotificationType == TssNotificationTypeEnum.TccApproval);
            }
        }

        [Fact]
        public void Approval_approves_and_queues_the_payers_mail_and_the_push()
        {
            var prn = Payer();
            var tccNo = Issued(prn);
            var listed = Grid<TccApprovalDto>(WebTestContext.Controller<TaxClearanceController>(Approver).GetTaxClearancesForApproval(new DataSourceLoadOptions()));
            Assert.Contains(listed, x => x.TccNo == tccNo);

            var queued = JobStorage.Current.GetMonitoringApi().EnqueuedCount("default");
            Assert.True(Decide(prn, tccNo, true).Status);
            Assert.Equal(queued + 2, JobStorage.Current.GetMonitoringApi().EnqueuedCount("default"));
            Assert.True(Certificate(tccNo).IsApproved);
        }

        [Fact]
        public async Task Refused_certificate_is_withdrawn_and_a_wrong_payer_is_refused()
        {
            var prn = Payer();
            var tccNo = Issued(prn);
            Assert.Equal("Inconsistent record count. Please reload the page and try again.", Decide(Payer(), tccNo, true).StatusMessage);

            // Refused first in a batch, it still lets the batch's approved certificate reach its payer.
            var other = Payer();
            var otherTccNo = Issued(other);
            var queued = JobStorage.Current.GetMonitoringApi().EnqueuedCount("default");
            Assert.True(Body(WebTestContext.Controller<TaxClearanceController>(Approver).PostTaxClearancesForApproval(new List<TccApprovalDetails>
            {
                new TccApprovalDetails { TccNo = tccNo, TaxPayerReferenceNumber = prn, ApprovalStatus = false, ApprovedBy = "Ayo Approver" },
                new TccApprovalDetails { TccNo = otherTccNo, TaxPayerReferenceNumber = other, ApprovalStatus = true, ApprovedBy = "Ayo Approver" }
            })).Status);
            Assert.Equal(queued + 2, JobStorage.Current.GetMonitoringApi().EnqueuedCount("default"));
            Assert.True(Certificate(tccNo).IsDeleted);
            Assert.True(Certificate(otherTccNo).IsApproved);
            var again = await WebTestContext.Controller<TaxClearanceController>(Officer).TaxClearanceRequirementValidation(prn, 5);
            Assert.True((bool)Body(again).Status);
        }

        [Fact]
        public async Task Payer_sees_only_approved_certificates_and_their_history()
        {
            var prn = Payer();
            var tccNo = Issued(prn);
            var self = JsonConvert.SerializeObject(new ServiceUserInfo { ReferenceNumber = prn, IsSelfServiceUser = true, UserType = UserType.Taxpayer });
            Assert.Empty(Grid<TccDto>(WebTestContext.Controller<TaxClearanceController>(self).GetTaxClearances(new DataSourceLoadOptions())));

            Assert.True(Decide(prn, tccNo, true).Status);
            Assert.Equal(tccNo, Grid<TccDto>(WebTestContext.Controller<TaxClearanceController>(self).GetTaxClearances(new DataSourceLoadOptions())).Single().TccNo);
            var history = await WebTestContext.Controller<TaxClearanceController>().DisplayTccHistoryAsyn(new DataSourceLoadOptions(), Utin(prn), "Individual");
            Assert.Contains(tccNo, JsonConvert.SerializeObject(Body(history)));
        }

        [Fact]
        public void Mail_request_is_queued_and_needs_the_senders_address()
        {
            var controller = WebTestContext.Controller<TaxClearanceController>();
            controller.Request.Headers.Add("nm", "Kemi Clerk");
            controller.Request.Headers.Add("ea", "kemi@demo.example");
            Assert.Equal("Request has been submitted and will be processed immediately",
                ((CyveNoResponse)Body(controller.SendTaxClearancesAsEmail(new List<string> { "122600011" }))).StatusMessage);

            controller = WebTestContext.Controller<TaxClearanceController>();
            controller.Request.Headers.Add("nm", "Kemi Clerk");
            Assert.Equal("Invalid parameters 4", ((BadRequestErrorMessageResult)controller.SendTaxClearancesAsEmail(new List<string> { "122600011" })).Message);
        }

        [Fact]
        public async Task Certificate_mail_carries_its_pdf_and_skips_a_nullified_certificate()
        {
            var tccNo = Approved(Payer());
            var nullified = Approved(Payer());
            using (var context = new CyveNoSuiteDataContext())
            {
                context.TaxCertificates.Single(x => x.TccNo == nullified).IsDeleted = true;
                context.SaveChanges();
            }

            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var folder = "/tmp/cyveno-test-mail";
            Directory.CreateDirectory(folder);
            var before = Directory.GetFiles(folder, "*.eml").ToList();
            using (var pdfService = new HttpListener())
            {
                pdfService.Prefixes.Add($"http://127.0.0.1:{port}/");
                pdfService.Start();
                var serving = Task.Run(async () =>
                {
                    var request = await pdfService.GetContextAsync();
                    var pdf = Encoding.ASCII.GetBytes("%PDF-1.4 " + request.Request.Url.Query);
                    request.Response.OutputStream.Write(pdf, 0, pdf.Length);
                    request.Response.Close();
                });
                await new TaxCertificateService().SendTaxCertificatesWithBarcodeAsync("DEMO", new List<string> { tccNo, nullified },
                    new NameValue("Kemi Clerk", "kemi@demo.example"), $"http://127.0.0.1:{port}/view-tcc-certificate?tccNo=", true);
                await serving;
            }

            var mail = Directory.GetFiles(folder, "*.eml").Except(before).Single();
            var text = File.ReadAllText(mail);
            File.Delete(mail);
            Assert.Contains($"Tax Clearance Certificate {tccNo}.pdf", text);
            Assert.Contains("kemi@demo.example", text);
        }

        [Fact]
        public void Print_data_holds_three_years_and_the_settings_and_refuses_another_payer()
        {
            var prn = Payer();
            var tccNo = Approved(prn);
            var printed = (CyveNoResponse<PrintingTccInfo>)Body(WebTestContext.Controller<TaxClearanceController>().GetTaxCertificateDetailsForPrinting(tccNo, prn));
            Assert.Equal(new[] { 2025, 2024, 2023 }, printed.ResponseObject.TccDtos.TccInfos.Select(x => x.Year));
            Assert.Equal("DEMO STATE INTERNAL REVENUE SERVICE", printed.ResponseObject.TccConfig[MerchantLocalSettingEnum.TccConfigHeader]);
            Assert.Equal("Ada Demo", printed.ResponseObject.TccSign.SignatoryName);

            var other = (CyveNoResponse<PrintingTccInfo>)Body(WebTestContext.Controller<TaxClearanceController>().GetTaxCertificateDetailsForPrinting(tccNo, Payer()));
            Assert.Equal($"Unknown Tcc Information Detected: TccNo. {tccNo}", other.StatusMessage);
        }

        [Fact]
        public void Nullification_goes_maker_checker_approver_then_verification_fails()
        {
            var prn = Payer();
            var tccNo = Approved(prn);
            var utin = Utin(prn);
            CyveNoResponse Step(string user, AppUserRoleEnum role, bool status = true) => Body(WebTestContext.Controller<TaxClearanceController>(user).PostTaxClearanceReversal(
                new TccReversalApprovalDetails { TccNo = tccNo, TaxPayerReferenceNumber = prn, ApprovalStatus = status, ApprovedBy = user, AppUserRoleEnum = role }));
            Assert.Equal("Record Found", ((dynamic)Body(WebTestContext.Controller<TaxClearanceController>().GetTaxCertificate(tccNo, utin))).StatusMessage);

            // A checker's refusal closes the request; it never reaches the approver.
            Assert.True(Step(Officer, AppUserRoleEnum.PreApprover).Status);
            Assert.True(Step(Validator, AppUserRoleEnum.PostingOfficer, false).Status);
            Assert.DoesNotContain(Grid<TccReversalViewModel>(WebTestContext.Controller<TaxClearanceController>(Approver).GetTaxClearanceReversal(new DataSourceLoadOptions(), true)), x => x.TccNo == tccNo);

            Assert.True(Step(Officer, AppUserRoleEnum.PreApprover).Status);
            Assert.Equal("This request cannot be treated. Kindly refresh the page and try again.", Step(Approver, AppUserRoleEnum.Approver).StatusMessage);
            Assert.Contains(Grid<TccReversalViewModel>(WebTestContext.Controller<TaxClearanceController>(Validator).GetTaxClearanceReversal(new DataSourceLoadOptions(), false)), x => x.TccNo == tccNo);
            Assert.True(Step(Validator, AppUserRoleEnum.PostingOfficer).Status);
            Assert.Contains(Grid<TccReversalViewModel>(WebTestContext.Controller<TaxClearanceController>(Approver).GetTaxClearanceReversal(new DataSourceLoadOptions(), true)), x => x.TccNo == tccNo);
            Assert.True(Step(Approver, AppUserRoleEnum.Approver).Status);

            var verified = Body(WebTestContext.Controller<TaxClearanceController>().GetTaxCertificate(tccNo, utin));
            Assert.Equal("Record Not Found", (string)verified.StatusMessage);
        }

        [Fact]
        public void Push_sends_an_approved_certificate_to_the_older_cyveno_once()
        {
            var prn = Payer();
            var tccNo = Approved(prn);
            var pushed = (CyveNoResponse<List<string>>)Body(WebTestContext.Controller<TaxClearanceController>().GetSelectedAsstRefNoToUpdatePayment());
            Assert.Contains(tccNo, pushed.ResponseObject);
            Assert.True(Certificate(tccNo).IsDownloadToOldCyveNo);
            using (var context = new CyveNoSuiteDataContext()) Assert.True(context.TccApplications.Single(x => x.TccNo == tccNo).IsPushed);

            pushed = (CyveNoResponse<List<string>>)Body(WebTestContext.Controller<TaxClearanceController>().GetSelectedAsstRefNoToUpdatePayment());
            Assert.DoesNotContain(tccNo, pushed.ResponseObject);
        }

        [Fact]
        public void Status_and_public_check_follow_the_application()
        {
            var prn = Payer();
            var controller = WebTestContext.Controller<TaxClearanceController>();
            Assert.Equal($"No TCC application found for {prn}", controller.GetTCCInfoStatus(prn).StatusMessage);

            var tccNo = Issued(prn);
            var status = controller.GetTCCInfoStatus(prn);
            Assert.Equal("TCC application validated, awaiting approval", status.StatusMessage);
            Assert.Null(status.RecordResponseObject.ApprovedDate);
            Assert.Equal("-1", (string)Body(controller.FetchTccDetailsForWebsite(tccNo)).StatusCode);

            Assert.True(Decide(prn, tccNo, true).Status);
            Assert.Equal($"TCC {tccNo} approved", controller.GetTCCInfoStatus(prn).StatusMessage);
            var website = Body(controller.FetchTccDetailsForWebsite(tccNo));
            Assert.Equal("00", (string)website.StatusCode);
            Assert.Equal(new[] { 2023, 2024, 2025 }, ((IEnumerable<dynamic>)website.RecordResponseObject.PushChildIncomeInfoDl).Select(x => (int)x.TaxYear));
        }
    }
}
