using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Web.Http;
using CyveNo.Controllers;
using CyveNo.Core.Domain;
using CyveNo.Core.Domain.Dto;
using CyveNo.Core.Domain.ViewModel;
using CyveNo.Data;
using CyveNo.Data.Entity;
using CyveNo.Models;
using CyveNo.Tests.Web;
using DevExtreme.AspNet.Data.Helpers;
using DevExtreme.AspNet.Data.ResponseModel;
using GalriNo.Utilities;
using Hangfire;
using Newtonsoft.Json;
using Xunit;
using static CyveNo.Tests.Web.WebTestContext;

namespace CyveNo.Tests.Jobs
{
    /// <summary>Individual returns, assessments and their validation, on payers each test registers.</summary>
    public class AssessmentTests
    {
        private static readonly Random Random = new Random();

        private static ServiceUserInfo User(string json) => JsonConvert.DeserializeObject<ServiceUserInfo>(json);

        private static dynamic Content(IHttpActionResult result) => ((dynamic)result).Content;

        private static DataSourceLoadOptions Options(string filter = null)
        {
            var options = new DataSourceLoadOptions();
            DataSourceLoadOptionsParser.Parse(options, key => key == "filter" ? filter : null);
            return options;
        }

        /// <summary>A new local payer of office 1 (as payer localisation registers one); its UTIN and reference number.</summary>
        private static (string Utin, string Reference) NewPayer()
        {
            var utin = "71" + Random.Next(10000000, 99999999);
            using (var entityManager = new EntityManager("DEMO"))
            {
                var dto = new TaxPayerDto { PayerUtin = utin, LastName = "Tester", FirstName = "Tolu", Email = utin + "@payer.example", RevenueOfficeId = 1, IsActive = true, CountryCode = "NG" };
                Assert.True(entityManager.RegisterOrUpdateTaxPayers(new List<TaxPayerDto> { dto }, "test").Status);
                return (utin, entityManager.TaxPayerExist(new List<string> { utin }).Single().ResponseObject.TaxPayerReferenceNumber);
            }
        }

        private static TaxPayerIncomeTaxReturnsViewModel Returns(string reference, int periodId, decimal business, decimal employment, decimal declaredGross, int classify = 1) => new TaxPayerIncomeTaxReturnsViewModel
        {
            TaxPayerReferenceNumber = reference,
            Period = new NameValue<int, int> { Value = periodId, Name = 2020 + periodId },
            IncomeSourceClassifyId = classify,
            TaxInfo = new ReturnsTaxInfo { GrossIncome = declaredGross, TaxPayable = declaredGross / 10 },
            BusinessIncome = new List<TaxReturnsBusinessIncomeViewModel> { new TaxReturnsBusinessIncomeViewModel { BusinessName = "Stores", Amount = business, IncomeSource = "1" } },
            EmploymentIncome = new List<TaxPayerReturnsEmploymentInfo> { new TaxPayerReturnsEmploymentInfo { Name = "Acme", EmploymentIncomeSource = new List<TaxReturnsIncomeAmountViewModel> { new TaxReturnsIncomeAmountViewModel { ReturnsId = 1, Amount = employment } } } }
        };

        /// <summary>A return as the staff API files it: an assessment of the payer's year, its transaction id back.</summary>
        private static Guid File(string reference, int periodId, decimal business = 4000000, decimal employment = 1000000)
        {
            using (var entityManager = new EntityManager("DEMO"))
            {
                var response = entityManager.PostTaxPayerIncomeTaxReturns(reference, Returns(reference, periodId, business, employment, business + employment), User(Officer), _ => new List<AssessmentDocItem>());
                Assert.True(response.Status, response.StatusMessage);
                return Guid.Parse(response.ResponseObject);
            }
        }

        private static Assessment Stored(Guid transactionId)
        {
            using (var context = new CyveNoSuiteDataContext())
                return context.Assessments.Single(x => x.TransactionId == transactionId);
        }

        private static T Controller<T>(string user, string prn = null, int? tt = null) where T : ApiController, new()
        {
            var controller = WebTestContext.Controller<T>(user);
            if (prn != null) controller.Request.Headers.Add("PFN", prn);
            if (tt != null) controller.Request.Headers.Add("TT", tt.ToString());
            return controller;
        }

        /// <summary>The notice PDF service (setting TaxPayerRegServiceUrl) on a local port while it is in use.</summary>
        private sealed class NoticeService : IDisposable
        {
            private readonly HttpListener _listener = new HttpListener();
            private readonly string _url;

            public NoticeService()
            {
                _listener.Prefixes.Add("http://127.0.0.1:9187/");
                _listener.Start();
                Task.Run(() =>
                {
                    var context = _listener.GetContext();
                    var pdf = Encoding.ASCII.GetBytes("%PDF-1.4 notice");
                    context.Response.OutputStream.Write(pdf, 0, pdf.Length);
                    context.Response.Close();
                });
                _url = SetSetting(MerchantLocalSettingEnum.TaxPayerRegServiceUrl, "http://127.0.0.1:9187/");
            }

            public void Dispose()
            {
                SetSetting(MerchantLocalSettingEnum.TaxPayerRegServiceUrl, _url);
                _listener.Close();
            }
        }

        /// <summary>Sets a merchant setting of DEMO, giving back its former value.</summary>
        private static string SetSetting(MerchantLocalSettingEnum setting, string value)
        {
            using (var context = new CyveNoSuiteDataContext())
            {
                var row = context.MerchantLocalSettings.Single(x => x.MerchantId == 1 && x.SettingTypeCode == (int)setting);
                var former = row.Value;
                row.Value = value;
                context.SaveChanges();
                return former;
            }
        }

        [Fact]
        public void Staff_filing_keeps_the_documents_once_a_year_and_refuses_a_gross_income_mismatch()
        {
            var payer = NewPayer();
            using (var entityManager = new EntityManager("DEMO"))
            {
                var mismatch = entityManager.PostTaxPayerIncomeTaxReturns(payer.Reference, Returns(payer.Reference, 4, 4000000, 1000000, 5500000), User(Officer), _ => null);
                Assert.Equal("Gross Income Mismatch", mismatch.StatusMessage);

                var filed = entityManager.PostTaxPayerIncomeTaxReturns(payer.Reference, Returns(payer.Reference, 4, 4000000, 1000000, 5000000), User(Officer),
                    id => new List<AssessmentDocItem> { new AssessmentDocItem { FilePath = $"~/CyveNoUploads/SelfEmployedReturns/DEMO/{id}/ledger.pdf", FileType = 1 } });
                Assert.True(filed.Status, filed.StatusMessage);

                var again = entityManager.PostTaxPayerIncomeTaxReturns(payer.Reference, Returns(payer.Reference, 4, 4000000, 1000000, 5000000), User(Officer), _ => null);
                Assert.Equal("Payer already assessed for year 2024", again.StatusMessage);
            }

            using (var context = new CyveNoSuiteDataContext())
            {
                var assessment = context.Assessments.Include("AssessmentDocuments").Single(x => x.TaxPayerReferenceNumber == payer.Reference);
                Assert.Equal($"{payer.Utin}/2024/1", assessment.AssessmentNo);
                Assert.Equal("TO", assessment.RegMode);
                Assert.Equal(-assessment.TaxPayable, assessment.NetPayable);
                Assert.EndsWith("ledger.pdf", assessment.AssessmentDocuments.Single().DocumentPath);
            }
        }

        [Fact]
        public async Task Self_service_filing_once_a_year_with_the_gross_income_of_its_items()
        {
            var payer = NewPayer();
            DirectTaxPayerIncomeTaxReturnsViewModel Direct(string year, decimal gross, int classify = 1) => new DirectTaxPayerIncomeTaxReturnsViewModel
            {
                PayerUtin = payer.Utin, TaxFiscalPeriod = year, IncomeSourceClassifyId = classify, ServiceUserInfo = User(Officer),
                TaxInfo = new ReturnsTaxInfo { GrossIncome = gross, TaxPayable = 100000 },
                BusinessIncome = Returns(payer.Reference, 4, 3000000, 0, 0).BusinessIncome,
                OtherIncome = new List<TaxReturnsIncomeAmountViewModel> { new TaxReturnsIncomeAmountViewModel { ReturnsName = "Commission", Amount = 500000 } }
            };

            var filed = Content(await Controller<AssessmentController>(null).PostSelfServiceTaxPayerIncomeTaxReturnsAsync(Direct("2024", 3500000)));
            Assert.True(filed.Status, (string)filed.StatusMessage);
            Assert.Equal("Payer already assessed for year 2024", (string)Content(await Controller<AssessmentController>(null).PostSelfServiceTaxPayerIncomeTaxReturnsAsync(Direct("2024", 3500000))).StatusMessage);
            Assert.Equal("Gross Income 3500000 Mismatch with Tax Info Gross Income 3000000",
                (string)Content(await Controller<AssessmentController>(null).PostSelfServiceTaxPayerIncomeTaxReturnsAsync(Direct("2025", 3000000))).StatusMessage);

            // an employment (pay simplification) return of the year replaces the payer's earlier one of that classification
            var first = Guid.Parse((string)Content(await Controller<AssessmentController>(null).PostSelfServiceTaxPayerIncomeTaxReturnsAsync(Direct("2026", 3500000, 2))).ResponseObject);
            var second = Guid.Parse((string)Content(await Controller<AssessmentController>(null).PostSelfServiceTaxPayerIncomeTaxReturnsAsync(Direct("2026", 3500000, 2))).ResponseObject);
            Assert.False(Stored(first).IsValid);
            Assert.True(Stored(second).IsValid);
        }

        [Fact]
        public void Income_source_pre_check_lists_the_classification_items_and_refuses_a_year_already_assessed()
        {
            var payer = NewPayer();
            var business = Content(Controller<AssessmentController>(Officer).GetIncomeSourceClassification(1, payer.Reference, 5));
            Assert.True(business.Status);
            Assert.Contains("BUS", ((IEnumerable<IncomeSourceClassifyItem>)business.ResponseObject.IncomeSourceClass).Select(x => x.IncomeSourceClassifyItemCode));
            var employment = (IEnumerable<IncomeSourceClassifyItem>)Content(Controller<AssessmentController>(Officer).GetIncomeSourceClassification(2, payer.Reference, 5)).ResponseObject.IncomeSourceClass;
            Assert.Contains("EMP", employment.Select(x => x.IncomeSourceClassifyItemCode));
            Assert.DoesNotContain("BUS", employment.Select(x => x.IncomeSourceClassifyItemCode));

            File(payer.Reference, 5);
            Assert.Equal("Assessment already exist for this payer", (string)Content(Controller<AssessmentController>(Officer).GetIncomeSourceClassification(2, payer.Reference, 5)).StatusMessage);

            using (var entityManager = new EntityManager("DEMO"))
            {
                Assert.False(entityManager.PayerHasJtbTin(payer.Reference, "true"));
                Assert.True(entityManager.PayerHasJtbTin(payer.Reference, "false"));
            }
        }

        [Fact]
        public async Task Tax_computation_without_a_calculator_url_says_so()
        {
            var url = SetSetting(MerchantLocalSettingEnum.TaxCalculatorServiceUrl, "");
            try
            {
                var response = (Response<TaxComputeResponseDto>)Content(await Controller<AssessmentController>(Officer).ComputeTaxBasedFinacialAct2023Async(
                    new TaxComputeRequest { GrossIncome = 5000000, NoOfMonths = 12, TaxFiscalPeriod = "2024" }));
                Assert.False(response.Succeeded);
                Assert.Equal("Financial Act 2023 tax calculator service URL is not configured.", response.Message);
            }
            finally
            {
                SetSetting(MerchantLocalSettingEnum.TaxCalculatorServiceUrl, url);
            }
        }

        [Fact]
        public async Task High_net_worth_register_flags_a_minimum_income_the_declared_income_must_reach()
        {
            var payer = NewPayer();
            var flag = Content(await Controller<AssessmentController>(Officer).UpdateHighNetworthPayerStatusAsync(new List<HighNetWorthTaxInfo>
                { new HighNetWorthTaxInfo { TaxPayerReferenceNumber = payer.Reference, ByWho = "HQ", MinimumIncome = 10000000, RequestType = 1, ProcessType = 1 } }));
            Assert.Equal("Request process successfully.", (string)flag.StatusMessage);
            Assert.Equal("1", (string)flag.StatusCode);

            var low = Content(Controller<AssessmentController>(Officer).CheckHighNetworthSelfStatus(new HighNetWorthTaxInfo { TaxPayerReferenceNumber = payer.Reference, GrossIncome = 8000000 }));
            Assert.False(low.Status);
            Assert.Equal("Last declared Minimum Income (10,000,000.00) must be greater than or equal to the currently declared Income (8,000,000.00)", (string)low.StatusMessage);
            Assert.True(Content(Controller<AssessmentController>(Officer).CheckHighNetworthSelfStatus(new HighNetWorthTaxInfo { TaxPayerReferenceNumber = payer.Reference, GrossIncome = 12000000 })).Status);

            var listed = (LoadResult)Content(Controller<AssessmentController>(Officer).GetAllHighNetworthPayerAsync(Options(), true));
            Assert.Contains(payer.Reference, listed.data.Cast<HighNetWorthEnumerationDto>().Select(x => x.TaxPayerReferenceNumber));

            await Controller<AssessmentController>(Officer).UpdateHighNetworthPayerStatusAsync(new List<HighNetWorthTaxInfo>
                { new HighNetWorthTaxInfo { TaxPayerReferenceNumber = payer.Reference, ByWho = "HQ", ProposedMinimumIncome = 15000000, RequestType = 2, ProcessType = 1 } });
            Assert.Equal("All highNetWorth payers reset successfully.", (string)Content(await Controller<AssessmentController>(Officer).ResetAllHighNetworthPayersAsync()).StatusMessage);

            // On the tax year's commence day the proposals reset once; a proposal made later that day stays.
            var commenceDay = DateTime.Today.ToString("dd-MM-yyyy");
            using (var entityManager = new EntityManager("DEMO"))
                entityManager.CheckHighNetworthStatus(12000000, payer.Reference, commenceDay);
            await Controller<AssessmentController>(Officer).UpdateHighNetworthPayerStatusAsync(new List<HighNetWorthTaxInfo>
                { new HighNetWorthTaxInfo { TaxPayerReferenceNumber = payer.Reference, ByWho = "HQ", ProposedMinimumIncome = 15000000, RequestType = 2, ProcessType = 1 } });
            using (var entityManager = new EntityManager("DEMO"))
                Assert.False(entityManager.CheckHighNetworthStatus(12000000, payer.Reference, commenceDay).Status);
        }

        [Fact]
        public void Validation_then_approval_of_the_three_year_grid_posts_the_ledger_and_queues_the_notice()
        {
            var payer = NewPayer();
            var transactionId = File(payer.Reference, 5);

            var queue = (LoadResult)Content(Controller<AssessmentController>(Validator).GetAssessmentForValidation(Options(), 1));
            Assert.Contains(payer.Reference, queue.data.Cast<PayerSummaryDetail>().Select(x => x.TaxPayerReferenceNumber));

            var grid = (CyveNoResponse<MasterAssessmentDisplayItem>)Content(Controller<AssessmentController>(Validator).GetAssessmentDetails(payer.Reference, 1));
            Assert.Equal("4,000,000.00", grid.ResponseObject.BusinessItems.Single(x => x.IsEditable && x.EditorType == AssessmentEditorType.NumericInput).Year2);
            Assert.Equal("Transaction Successful", (string)Content(Controller<AssessmentController>(Validator, payer.Reference, 1).PostAssessmentDetails(grid.ResponseObject)).StatusMessage);
            Assert.True(Stored(transactionId).IsValidated);

            var approval = (CyveNoResponse<MasterAssessmentDisplayItem>)Content(Controller<AssessmentController>(Approver).GetAssessmentDetails(payer.Reference, 2));
            Assert.True(Content(Controller<AssessmentController>(Approver, payer.Reference, 2).PostAssessmentDetails(approval.ResponseObject)).Status);
            Assert.True(Stored(transactionId).IsApproved);

            using (var context = new CyveNoSuiteDataContext())
                Assert.Equal(Stored(transactionId).TaxPayable, context.GeneralLedgers.Single(x => x.TaxPayerReferenceNumber == payer.Reference).Debit);
            var jobs = JobStorage.Current.GetMonitoringApi().EnqueuedJobs("default", 0, 1000);
            Assert.Contains(jobs, x => x.Value.Job.Method.Name == "SendAssessmentNotice" && (string)x.Value.Job.Args[1] == payer.Reference);

            // the approved assessment shows in the payer's views; a grid for assessments no longer pending is refused
            var approved = (LoadResult)Content(Controller<AssessmentController>(Officer).GetApprovedAssessment(payer.Reference, Options()));
            Assert.Equal(transactionId, approved.data.Cast<AssessmentViewModel>().Single().TransactionId);
            Assert.Equal("Unknown Assessment Information", (string)Content(Controller<AssessmentController>(Validator, payer.Reference, 1).PostAssessmentDetails(grid.ResponseObject)).StatusMessage);
        }

        [Fact]
        public void Three_year_grid_with_an_assessment_no_longer_pending_asks_for_a_refresh()
        {
            var payer = NewPayer();
            File(payer.Reference, 5);
            var later = File(payer.Reference, 6);
            var grid = (CyveNoResponse<MasterAssessmentDisplayItem>)Content(Controller<AssessmentController>(Validator).GetAssessmentDetails(payer.Reference, 1));
            Assert.Equal(2, grid.ResponseObject.YearInfo.Count);

            using (var context = new CyveNoSuiteDataContext())
            {
                context.Assessments.Single(x => x.TransactionId == later).IsValidated = true;
                context.SaveChanges();
            }
            Assert.Equal("Inconsistent Assessments Count. Kindly refresh the page and try again",
                (string)Content(Controller<AssessmentController>(Validator, payer.Reference, 1).PostAssessmentDetails(grid.ResponseObject)).StatusMessage);
        }

        [Fact]
        public void Per_assessment_validation_retaxes_changed_income_and_approval_posts_it()
        {
            var payer = NewPayer();
            var transactionId = File(payer.Reference, 4);
            var item = ((CyveNoResponse<List<AssessmentDisplayView>>)Content(Controller<AssessmentController>(Validator).GetAssessmentDisplaySummary(payer.Reference, 1))).ResponseObject.Single();
            var details = (CyveNoResponse<AssessmentDisplayDetailsView>)Content(Controller<AssessmentController>(Validator).GetAssessmentDisplayDetailsForValidation(payer.Reference, 1, item.AssessmentId));
            Assert.Equal(4000000m, details.ResponseObject.BusinessIncome.Maker.Amount);

            var input = new AssessmentDisplayDetailsResponse
            {
                AssessmentItem = item, Status = true,
                IncomeSources = new List<AssessmentDisplayDetailsItemResponse> { new AssessmentDisplayDetailsItemResponse { IncomeTypeId = 1, Income = 6000000, Comments = "ledger" }, new AssessmentDisplayDetailsItemResponse { IncomeTypeId = 2, Income = 1000000 } }
            };
            using (var entityManager = new EntityManager("DEMO"))
            {
                var validated = entityManager.PostAssessmentDisplayDetailsForValidation(input, payer.Reference, AssessmentValidationTranStatus.Validation, User(Validator), (income, year) => income / 10);
                Assert.Equal(transactionId, validated.ResponseObject);
            }
            var assessment = Stored(transactionId);
            Assert.Equal(7000000m, assessment.GrossIncome);
            Assert.Equal(700000m, assessment.TaxPayable);
            Assert.True(assessment.IsValidated);

            var approved = Content(Controller<AssessmentController>(Approver, payer.Reference, 2).PostAssessmentDisplayDetailsForValidation(input));
            Assert.Equal(transactionId, (Guid)approved.ResponseObject);
            Assert.True(Stored(transactionId).IsApproved);
            using (var context = new CyveNoSuiteDataContext())
                Assert.Equal(700000m, context.GeneralLedgers.Single(x => x.TaxPayerReferenceNumber == payer.Reference).Debit);
        }

        [Fact]
        public void Per_assessment_validation_refuses_more_than_three_live_assessments_and_a_refusal_ends_the_assessment()
        {
            var payer = NewPayer();
            using (var entityManager = new EntityManager("DEMO"))
            {
                // an employment return (classification 2) of a year assessed before files again
                foreach (var periodId in new[] { 4, 4, 5, 6 })
                    Assert.True(entityManager.PostTaxPayerIncomeTaxReturns(payer.Reference, Returns(payer.Reference, periodId, 0, 3000000, 3000000, 2), User(Officer), _ => null).Status);
            }
            Assert.Equal("Inconsistent Assessments Count", (string)Content(Controller<AssessmentController>(Validator).GetAssessmentDisplaySummary(payer.Reference, 1)).StatusMessage);

            long assessmentId;
            using (var context = new CyveNoSuiteDataContext())
                assessmentId = context.Assessments.Where(x => x.TaxPayerReferenceNumber == payer.Reference).Min(x => x.AssessmentId);
            var refusal = new AssessmentDisplayDetailsResponse
            {
                AssessmentItem = new AssessmentDisplayView { AssessmentId = assessmentId }, Status = false,
                IncomeSources = new List<AssessmentDisplayDetailsItemResponse> { new AssessmentDisplayDetailsItemResponse { IncomeTypeId = 2, Income = 3000000, Comments = "duplicate" } }
            };
            Assert.Equal("Inconsistent Assessments Count. Kindly refresh the page and try again",
                (string)Content(Controller<AssessmentController>(Validator, payer.Reference, 1).PostAssessmentDisplayDetailsForValidation(refusal)).StatusMessage);

            using (var context = new CyveNoSuiteDataContext())
            {
                context.Assessments.Single(x => x.AssessmentId != assessmentId && x.TaxPayerReferenceNumber == payer.Reference && x.PeriodID == 6).IsValid = false;
                context.SaveChanges();
            }
            var refused = Content(Controller<AssessmentController>(Validator, payer.Reference, 1).PostAssessmentDisplayDetailsForValidation(refusal));
            Assert.True(refused.Status);
            Assert.Equal(Guid.Empty, (Guid)refused.ResponseObject);
            using (var context = new CyveNoSuiteDataContext())
            {
                var assessment = context.Assessments.Single(x => x.AssessmentId == assessmentId);
                Assert.False(assessment.IsValid);
                Assert.True(assessment.IsDeleted);
            }
        }

        [Fact]
        public void Assessments_grid_shows_staff_their_offices_and_a_payer_only_their_own()
        {
            var payer = NewPayer();
            File(payer.Reference, 4);
            var filter = "[\"TaxPayerReferenceNumber\",\"=\",\"" + payer.Reference + "\"]";
            int Count(string user) => ((LoadResult)Content(Controller<AssessmentController>(user).GetAssessments(Options(filter)))).data.Cast<object>().Count();

            Assert.Equal(1, Count(Officer));
            Assert.Equal(0, Count("{\"UserId\":2,\"Username\":\"o\",\"Fullname\":\"O\",\"RevenueOffices\":[2,3],\"UserType\":1}"));
            Assert.Equal(1, Count("{\"UserId\":6,\"Username\":\"p\",\"Fullname\":\"P\",\"RevenueOffices\":[],\"ReferenceNumber\":\"" + payer.Reference + "\",\"IsSelfServiceUser\":true,\"UserType\":5}"));
            Assert.Equal(0, Count("{\"UserId\":6,\"Username\":\"p\",\"Fullname\":\"P\",\"RevenueOffices\":[1],\"ReferenceNumber\":\"DEMOa0000000000000000000000000000001\",\"IsSelfServiceUser\":true,\"UserType\":5}"));
        }

        [Fact]
        public async Task Assessment_notice_report_and_mail_of_an_approved_assessment()
        {
            var payer = NewPayer();
            var transactionId = File(payer.Reference, 4);
            using (var entityManager = new EntityManager("DEMO"))
            {
                Assert.True(entityManager.IsPayerAssessmentExist(payer.Reference, transactionId));
                Assert.False(entityManager.IsPayerAssessmentExist("DEMOa0000000000000000000000000000001", transactionId));
            }

            var report = new CyveNo.ReportLibrary.TaxReturns.AssessmentNotice();
            report.ReportParameters["ParamMerchantCode"].Value = "DEMO";
            report.ReportParameters["ParamTransactionId"].Value = transactionId.ToString();
            var notice = ((List<AssessmentNoticeDto>)report.DataSource).Single();
            Assert.Equal($"{payer.Utin}/2024/1", notice.AssessmentNo);
            Assert.Equal("Not Paid", notice.TaxPaidStatus);

            var assessmentNo = notice.AssessmentNo;
            var pending = (Response<string>)Content(await Controller<AssessmentController>(Officer).SendAssessmentByMailAsync(assessmentNo, null));
            Assert.Equal("There are currently no new assessment generated.", pending.Message);

            using (var context = new CyveNoSuiteDataContext())
            {
                context.Assessments.Single(x => x.TransactionId == transactionId).IsApproved = true;
                context.SaveChanges();
            }
            var before = Directory.GetFiles("/tmp/cyveno-test-mail", "*.eml");
            Response<string> sent;
            using (var noticeService = new NoticeService())
                sent = (Response<string>)Content(await Controller<AssessmentController>(Officer).SendAssessmentByMailAsync(assessmentNo, "1"));
            Assert.True(sent.Succeeded, sent.Message);
            var mail = Directory.GetFiles("/tmp/cyveno-test-mail", "*.eml").Except(before).Single();
            var text = System.IO.File.ReadAllText(mail);
            System.IO.File.Delete(mail);
            Assert.Contains(payer.Utin + "@payer.example", text);
            Assert.True(Stored(transactionId).IsMailSent);
        }

        [Fact]
        public void Employer_declared_income_needs_an_approved_employer_return()
        {
            var payer = NewPayer();
            CyveNoResponse<TaxReturnsEmployeeDetails> Lookup() => (CyveNoResponse<TaxReturnsEmployeeDetails>)Content(Controller<AssessmentController>(Officer).GetEmployeeReturnInformation(payer.Reference, 3));
            Assert.StartsWith("Employment Income has not been provided by the employer.", Lookup().StatusMessage);

            using (var context = new CyveNoSuiteDataContext())
            {
                context.EmployeeAnnualReturns.Add(new EmployeeAnnualReturn
                {
                    MerchantId = 1, PeriodID = 3, Year = 2023, Months = 12, TaxAgentReferenceNumber = "DEMOb0000000000000000000000000000002", TaxPayerReferenceNumber = payer.Reference,
                    Utin = payer.Utin, StaffId = "T" + payer.Utin, Surname = "Tester", Othernames = "Tolu", GrossIncome = 4800000, TaxDeducted = 420000,
                    TransactionId = Guid.NewGuid(), BatchId = Guid.NewGuid().ToString("N"), CreatedDate = DateTime.Now, CreatedBy = "test", RegMode = "TO"
                });
                context.SaveChanges();
            }
            Assert.Equal("Employment Income is awaiting approval.", Lookup().StatusMessage);

            using (var context = new CyveNoSuiteDataContext())
            {
                context.EmployeeAnnualReturns.Single(x => x.TaxPayerReferenceNumber == payer.Reference).IsApproved = true;
                context.SaveChanges();
            }
            var found = Lookup();
            Assert.True(found.Status);
            Assert.Equal(420000m, found.ResponseObject.TaxPaid);
            Assert.Equal("Demo Consulting Services", found.ResponseObject.EmployerName);
            Assert.Single(((CyveNoResponse<List<TaxReturnsEmployeeDetails>>)Content(Controller<AssessmentController>(Officer).GetAllEmployeeReturnInformation(payer.Reference, 2023))).ResponseObject);
        }

        [Fact]
        public async Task Officer_lookup_by_self_service_role()
        {
            var officer = (TssUserInfo)Content(await Controller<AssessmentController>(null).GetCyvenoUserInfo(1));
            Assert.Equal(2L, officer.UserId);
            Assert.Null(Content(await Controller<AssessmentController>(null).GetCyvenoUserInfo(99)));
        }
    }
}
