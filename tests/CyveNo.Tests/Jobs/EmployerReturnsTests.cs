/*
 * Drives employer PAYE returns through the data layer and the web controllers. An annual or
 * monthly upload is inserted as temporary rows, `AnnualTaxReturnService.Run` processes its
 * summary, and the annual path also expects exactly one success mail in a folder. The return is
 * then posted for validation by one user and for approval by another, and approval only succeeds
 * on what was validated first. The class fixture keeps the remote registration service reachable,
 * which the approval test reads back. Other tests cover a return row written directly,
 * self-service queueing, and the checks on monthly deduction and remittance uploads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Web.Http;
using System.Web.Http.Results;
using CyveNo.Controllers;
using CyveNo.Core.Domain;
using CyveNo.Core.Domain.Dto;
using CyveNo.Core.Domain.ViewModel;
using CyveNo.Data;
using CyveNo.Data.Entity;
using CyveNo.Models;
using CyveNo.Service.Organisation;
using CyveNo.Tests.Web;
using DevExtreme.AspNet.Data.ResponseModel;
using GalriNo.Utilities;
using Newtonsoft.Json.Linq;
using Xunit;
using static CyveNo.Tests.Web.WebTestContext;

namespace CyveNo.Tests.Jobs
{
    /// <summary>Employer returns, the returns processor and the PAYE uploads.</summary>
    public class EmployerReturnsTests : IClassFixture<RemoteServices>
    {
        private const string Agent = "DEMOb0000000000000000000000000000001";
        /// <summary>
        /// Folder where the processor's `.eml` files are expected to appear; `NewMail` picks out
        /// one new file by comparing listings taken before and after processing.
        /// </summary>
        private const string MailFolder = "/tmp/cyveno-test-mail";

        /// <summary>
        /// The action result is read through `dynamic` because its generic type is not named here;
        /// its `Content` must be a `LoadResult`, otherwise the cast throws and the test fails.
        /// </summary>
        private static List<T> Rows<T>(IHttpActionResult result) => ((LoadResult)((dynamic)result).Content).data.Cast<T>().ToList();

        /// <summary>
        /// Posts a validation or approval decision as `user`; whether it validates or approves is
        /// set by `input.IsApproval`, not by the user passed.
        /// </summary>
        private static CyveNoResponse Post(string user, AnnualReturnsInputViewModel input, bool monthly = false)
        {
            var controller = WebTestContext.Controller<AssessmentController>(user);
            // `monthly` picks the monthly endpoint, which matches on `Year` and `Month` instead of
            // a `BatchId`.
            var result = monthly ? controller.PostTaxAgentMonthlyReturnsForValidationDetails(input) : controller.PostTaxAgentAnnualReturnsForValidationDetails(input);
            // Any result other than an OK with a `CyveNoResponse` throws on this cast, so a
            // refused request fails the test instead of returning a message.
            return ((OkNegotiatedContentResult<CyveNoResponse>)result).Content;
        }

        private static string NewMail(List<string> before)
        {
            // `Single` requires exactly one new mail since the snapshot, and fails on none or on
            // several.
            var mail = Directory.GetFiles(MailFolder, "*.eml").Except(before).Single();
            var text = File.ReadAllText(mail);
            // Deleting the file read keeps it out of later snapshots, so the next upload sees only
            // its own mail.
            File.Delete(mail);
            return text;
        }

        /// <summary>An annual upload of the agent's, processed and listed for validation: its batch.</summary>
        private static TaxAgentAnnualReturnSummaryViewModel Uploaded(int year, int periodId, params AnnualReturnsTempDto[] rows)
        {
            // `GetFiles` throws on a missing folder, so the folder is created before the first
            // listing.
            Directory.CreateDirectory(MailFolder);
            // The snapshot is taken before insertion and processing, so the only new file
            // afterwards is the one mail those steps produce.
            var before = Directory.GetFiles(MailFolder, "*.eml").ToList();
            long summaryId;
            using (var entityManager = new EntityManager("DEMO"))
            {
                // The period is passed as `Value = periodId`, `Name = year`; callers pair year
                // 2023 with period 3 and 2024 with period 4.
                var insert = entityManager.InsertAnnualReturnsTemp(rows.ToList(), Agent, new NameValue<int, int> { Value = periodId, Name = year },
                    new NameValue<long> { Value = 1, Name = "Ada Admin" }, "TO", 1);
                // `ResponseObject` is the summary id that `Run` processes next; the insert must
                // succeed first or there is nothing to process.
                Assert.Equal("Annual Returns Submitted Successfully", insert.StatusMessage);
                summaryId = insert.ResponseObject;
            }

            // Processing is synchronous here, so the mail check on the next line can run straight
            // away.
            new AnnualTaxReturnService().Run("DEMO", summaryId);
            Assert.Contains("Subject: Success! Upload Successful", NewMail(before));

            var controller = WebTestContext.Controller<AssessmentController>(Validator);
            // `false` asks for the validation queue; `Single` needs exactly one listed batch of
            // this agent for the year, so each test that calls `Uploaded` uses a different year.
            return Rows<TaxAgentAnnualReturnSummaryViewModel>(controller.GetTaxAgentAnnualReturnsForValidation(new DataSourceLoadOptions(), false))
                .Single(x => x.TaxAgentReferenceNumber == Agent && x.Year == year);
        }

        [Fact]
        public void Annual_upload_is_processed_mailed_validated_and_rejected_at_approval()
        {
            // Two employees with 3,600,000 and 4,800,000 income give the batch totals checked
            // next.
            var batch = Uploaded(2023, 3,
                new AnnualReturnsTempDto { StaffId = "EMP001", Utin = "1000000003", Surname = "Bello", Othernames = "Sade", Months = "12", Income = "3600000", Pension = "288000", TaxDeducted = "300000" },
                new AnnualReturnsTempDto { StaffId = "EMP002", Utin = "1000000004", Surname = "Nwosu", Othernames = "Ike", Months = "12", Income = "4800000", Pension = "384000", TaxDeducted = "450000" });
            Assert.Equal(2, batch.RecordCount);
            // 3,600,000 + 4,800,000 = 8,400,000.
            Assert.Equal(8400000m, batch.GrossIncome);

            // A batch id that matches nothing is posted first, so the refusal path is checked
            // before the real batch id is filled in.
            var input = new AnnualReturnsInputViewModel { Year = 2023, ReferenceNumber = Agent, BatchId = "no-such-batch", Comments = "Checked", Status = true };
            Assert.Equal("Unknown Returns Information", Post(Validator, input).StatusMessage);
            input.BatchId = batch.BatchId;
            Assert.Equal("Transaction Successful", Post(Validator, input).StatusMessage);

            var controller = WebTestContext.Controller<AssessmentController>(Approver);
            // After validation the batch is expected in the approval queue (`true`), which is
            // where the approver takes it from.
            Assert.Contains(Rows<TaxAgentAnnualReturnSummaryViewModel>(controller.GetTaxAgentAnnualReturnsForValidation(new DataSourceLoadOptions(), true)),
                x => x.BatchId == batch.BatchId);

            // A rejected batch is removed; its employees get no assessment.
            input.IsApproval = true;
            input.Status = false;
            // The approval post with `Status = false` still reports success, because the rejection
            // itself is what was asked for.
            Assert.Equal("Transaction Successful", Post(Approver, input).StatusMessage);
            using (var entityManager = new EntityManager("DEMO"))
            {
                // After the rejection no detail rows remain for the agent and year.
                Assert.Empty(entityManager.GetTaxAgentAnnualReturnsDetails(Agent, 2023).ToList());
            }
        }

        [Fact]
        public void Approved_annual_returns_assess_each_employee_and_record_the_employer_in_the_registry()
        {
            var employees = new[] { "2100000003", "2100000004" };
            // Each employee gets staff id "S" + UTIN, 3,600,000 income over 12 months and 300,000
            // deducted; with no `Pension` set, that field stays at its default.
            var batch = Uploaded(2024, 4, employees.Select(utin => new AnnualReturnsTempDto
                { StaffId = "S" + utin, Utin = utin, Surname = "Staff", Othernames = utin, Months = "12", Income = "3600000", TaxDeducted = "300000" }).ToArray());
            var input = new AnnualReturnsInputViewModel { Year = 2024, ReferenceNumber = Agent, BatchId = batch.BatchId, Comments = "Checked", Status = true };
            Assert.Equal("Transaction Successful", Post(Validator, input).StatusMessage);
            input.IsApproval = true;
            // Approval needs the earlier validation post; the assessments and registry entries
            // checked below are expected only after it.
            Assert.Equal("Transaction Successful", Post(Approver, input).StatusMessage);

            // Reads the remote registry's JSON from the service the class fixture keeps running
            // and takes its `Payers` array.
            var registry = JObject.Parse(new WebClient().DownloadString("http://127.0.0.1:9100/"))["Payers"];
            using (var context = new CyveNoSuiteDataContext())
                foreach (var utin in employees)
                {
                    // Each employee's reference number is looked up by UTIN, because assessments
                    // are keyed by reference number.
                    var prn = context.TaxPayers.Single(x => x.PayerUtin == utin).TaxPayerReferenceNumber;
                    Assert.True(context.Assessments.Single(x => x.TaxPayerReferenceNumber == prn && x.AssessmentYear == 2024).IsApproved);
                    // The registry entry for each employee must name the agent's UTIN, which shows
                    // the employer was recorded there on approval.
                    Assert.Equal("2000000001", (string)registry.Single(x => (string)x["PayerUtin"] == utin)["TaxAgentTIN"]);
                }
        }

        [Fact]
        public void Employee_returns_are_remarked_under_deducted_when_less_tax_was_deducted_than_is_payable()
        {
            using (var context = new CyveNoSuiteDataContext())
            {
                // The return row is written directly, with no upload or processing, so that only
                // the listing's arithmetic and remark are tested.
                context.EmployeeAnnualReturns.Add(new EmployeeAnnualReturn
                {
                    MerchantId = 1, PeriodID = 2, Year = 2022, Months = 12, TaxAgentReferenceNumber = Agent, Utin = "1000000003", StaffId = "EMP001",
                    Surname = "Bello", Othernames = "Sade", GrossIncome = 3600000m, TaxDeducted = 300000m, TaxPayable = 450800m,
                    TransactionId = Guid.NewGuid(), BatchId = Guid.NewGuid().ToString("N"), CreatedDate = DateTime.Now, CreatedBy = "Test", RegMode = "TO", ReturnsClass = 1
                });
                // The row must be saved before the controller reads it; it uses its own context,
                // so nothing is shared with the read.
                context.SaveChanges();
            }

            var controller = WebTestContext.Controller<AssessmentController>();
            // `Single` expects this one row for the agent in 2022, which is the only year in this
            // class given a direct row.
            var row = Rows<TaxAgentAnnualReturnDetailsViewModel>(controller.GetAgentTaxReturnsList(new DataSourceLoadOptions(), Agent, 2022)).Single();
            // NetTax is TaxDeducted minus TaxPayable: 300,000 − 450,800 = −150,800.
            Assert.Equal(-150800m, row.NetTax);
            Assert.Equal("Under Deducted", row.Remark);
        }

        [Fact]
        public void Approved_monthly_returns_open_the_employees_deduction_account()
        {
            // Uploads and processes one month of 2022 for a single employee; unlike `Uploaded`, it
            // does not check for a mail.
            void Upload(int month)
            {
                long summaryId;
                using (var entityManager = new EntityManager("DEMO"))
                {
                    // `PeriodValue` is the month as two digits plus the year, so month 5 gives
                    // "05/2022".
                    var insert = entityManager.InsertMonthlyReturnsTemp(new List<MonthlyReturnsTempDto>
                        {
                            new MonthlyReturnsTempDto { StaffId = "EMP001", Utin = "1000000003", Surname = "Bello", Othernames = "Sade", Income = "300000", Pension = "24000", TaxDeducted = "25000" }
                        }, new AgentReturnsInfoDto { TaxAgentReferenceNumber = Agent, Period = new NameValue<int, int> { Value = month, Name = 2022 }, PeriodValue = $"{month:D2}/2022" },
                        new ServiceUserInfo { UserId = 1, Username = "admin@demo.example", Fullname = "Ada Admin" });
                    Assert.True(insert.Status, insert.StatusMessage);
                    summaryId = insert.ResponseObject;
                }

                // Monthly uploads go through the same processor as the annual ones, keyed by the
                // summary id.
                new AnnualTaxReturnService().Run("DEMO", summaryId);
            }

            Upload(5);
            var input = new AnnualReturnsInputViewModel { Year = 2022, Month = 6, ReferenceNumber = Agent, Comments = "Checked", Status = true };
            // No return exists for month 6, so validating it is refused.
            Assert.Equal("Unknown Returns Information", Post(Validator, input, true).StatusMessage);
            input.Month = 5;
            Assert.Equal("Transaction Successful", Post(Validator, input, true).StatusMessage);
            input.IsApproval = true;
            // Approving May is expected to post a May PAYE credit to the employee's history, which
            // is checked at the end.
            Assert.Equal("Transaction Successful", Post(Approver, input, true).StatusMessage);

            // A month rejected at approval opens no deduction account.
            Upload(4);
            input = new AnnualReturnsInputViewModel { Year = 2022, Month = 4, ReferenceNumber = Agent, Comments = "Checked", Status = true };
            // April is validated normally first, so its rejection comes at the approval step.
            Assert.Equal("Transaction Successful", Post(Validator, input, true).StatusMessage);
            input.IsApproval = true;
            // Rejecting at approval: the post succeeds, but no deduction is expected for April.
            input.Status = false;
            Assert.Equal("Transaction Successful", Post(Approver, input, true).StatusMessage);

            using (var entityManager = new EntityManager("DEMO"))
            {
                var history = entityManager.GetTaxHistoryForEmployed("DEMOa0000000000000000000000000000003").ToList();
                // The May credit equals the 25,000 deducted in the monthly upload.
                Assert.Equal(25000m, history.Single(x => x.Narration == "May 2022 PAYE Deductions").Credit);
                Assert.DoesNotContain(history, x => x.Narration == "April 2022 PAYE Deductions");
            }
        }

        [Fact]
        public void Self_service_annual_returns_are_queued_and_an_empty_upload_is_refused()
        {
            // Each "staff:utin" string is split on ':' into the staff id and the UTIN.
            var rows = new[] { "EMP001:1000000003", "EMP002:1000000004" }.Select(x => new AnnualReturnsSelfServiceTempDto
            {
                StaffId = x.Split(':')[0], Utin = x.Split(':')[1], Surname = "Bello", Othernames = "Sade", Months = "12", Income = "2400000", TaxDeducted = "150000",
                RegMode = "SS", TaxAgentUtin = "2000000001", TaxAgentReferenceNumber = Agent, TaxYear = "2021", CreatedBy = "Demo Manufacturing Ltd",
                MerchantCode = "DEMO", UserFirstName = "Demo", UserLastName = "Agent", UserEmail = "agent@demo.example"
            }).ToList();

            // The self-service endpoint is called with a null user and returns the new temp
            // summary id in `ResponseObject`.
            var result = (OkNegotiatedContentResult<CyveNoResponse<long>>)WebTestContext.Controller<PayeController>(null).ProcessAnnualReturnsUploadFromSelfService(rows);
            Assert.Equal("Annual Returns Submitted Successfully", result.Content.StatusMessage);
            using (var context = new CyveNoSuiteDataContext())
            {
                // Both rows should be stored under period 1; the other tests here pair 2021 with
                // period 1 (2022 with 2, 2023 with 3).
                Assert.Equal(2, context.EmployeeAnnualReturnsTempSummaries.Single(x => x.EmployeeTempSummaryId == result.Content.ResponseObject).EmployeeAnnualReturnsTemps.Count(x => x.PeriodID == 1));
            }

            // An empty list is refused as a bad request, not as an OK response carrying a failure
            // status.
            var empty = (BadRequestErrorMessageResult)WebTestContext.Controller<PayeController>(null).ProcessAnnualReturnsUploadFromSelfService(new List<AnnualReturnsSelfServiceTempDto>());
            Assert.Equal("No parameter found from self service annual returns", empty.Message);
        }

        [Fact]
        public void Monthly_deductions_and_remittance_receipts_check_months_receipt_numbers_and_dates()
        {
            // Posts one year's monthly deduction items for the agent UTIN and returns the response
            // carried in the OK result.
            CyveNoResponse Deductions(params TaxAgentMonthlyDeductionItemDto[] items) =>
                ((OkNegotiatedContentResult<CyveNoResponse>)WebTestContext.Controller<PayeController>(null).ManageMonthlyDeductionUpload(
                    new TaxAgentMonthlyDeductionMasterDto { AgentUtin = "2000000001", Year = 2022, CreatedBy = "portal", MonthItems = items.ToList() })).Content;
            // Posts one year's remittance receipts for the agent reference and returns the
            // response carried in the OK result.
            CyveNoResponse Remittances(params TaxAgentAnnualRemittanceItemDto[] items) =>
                ((OkNegotiatedContentResult<CyveNoResponse>)WebTestContext.Controller<PayeController>(null).ManageAnnualRemittanceUpload(
                    new TaxAgentAnnualRemittanceMasterDto { TaxAgentReferenceNumber = Agent, Year = 2022, CreatedBy = "portal", AnnualItems = items.ToList() })).Content;

            var january = new TaxAgentMonthlyDeductionItemDto { Month = 1, MonthName = "January", Amount = 1000m };
            // Two distinct months with full month names are accepted.
            Assert.Equal("Transaction Successful", Deductions(january, new TaxAgentMonthlyDeductionItemDto { Month = 2, MonthName = "February", Amount = 1500m }).StatusMessage);
            // The same month twice is refused; the message begins with the repeated month number,
            // and `StartsWith` allows any text after it.
            Assert.StartsWith("Duplicate Month Detected. 1", Deductions(january, january).StatusMessage);
            // A short month name is refused even though the month number is valid.
            Assert.Equal("Unknown MonthName Jan", Deductions(new TaxAgentMonthlyDeductionItemDto { Month = 1, MonthName = "Jan", Amount = 1000m }).StatusMessage);

            var receipt = new TaxAgentAnnualRemittanceItemDto { ReceiptNo = "R-2022-01", ReceiptDate = "2022-02-10", Amount = 50000m, Period = "Jan 2022" };
            // A receipt dated "2022-02-10" is accepted.
            Assert.Equal("Transaction Successful", Remittances(receipt).StatusMessage);
            // The same receipt number twice in one upload is refused, with the number after the
            // message prefix.
            Assert.StartsWith("Duplicate ReceiptNo Detected. R-2022-01", Remittances(receipt, receipt).StatusMessage);
            // The same date written as "10/02/2022" is refused, and the message quotes the date as
            // sent.
            Assert.Equal("Unknown ReceiptDate 10/02/2022",
                Remittances(new TaxAgentAnnualRemittanceItemDto { ReceiptNo = "R-2022-02", ReceiptDate = "10/02/2022", Amount = 50000m }).StatusMessage);
        }
    }
}
