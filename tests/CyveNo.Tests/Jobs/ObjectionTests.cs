using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http.Results;
using CyveNo.Controllers;
using CyveNo.Core.Domain;
using CyveNo.Data;
using CyveNo.Data.Entity;
using CyveNo.Models;
using CyveNo.Tests.Web;
using DevExtreme.AspNet.Data.ResponseModel;
using Xunit;
using static CyveNo.Tests.Web.WebTestContext;

namespace CyveNo.Tests.Jobs
{
    /// <summary>Raising an objection, validating and approving it, and the objection summary's input check.</summary>
    public class ObjectionTests
    {
        private readonly string Payer = NewPayer(), Utin;

        public ObjectionTests() => Utin = Payer.Substring(Payer.Length - 10);

        /// <summary>A payer of revenue office 1 that no other test touches; its UTIN is the last ten digits of its reference.</summary>
        internal static string NewPayer()
        {
            var utin = "9" + (Guid.NewGuid().GetHashCode() & 0x7fffffff).ToString("D9").Substring(0, 9);
            using (var context = new CyveNoSuiteDataContext())
            {
                context.TaxPayers.Add(new TaxPayer
                {
                    TaxPayerReferenceNumber = "DEMOt00000000000000000000" + utin, PayerUtin = utin, LastName = "Eze", FirstName = "Test", AddressId = 2,
                    MerchantId = 1, RevenueOfficeId = 1, CreatedBy = "Test", CreatedDate = DateTime.Now, IsActive = true
                });
                context.SaveChanges();
            }
            return "DEMOt00000000000000000000" + utin;
        }

        private Assessment Approved(int year)
        {
            var assessment = new Assessment
            {
                MerchantId = 1, AssessmentDate = new DateTime(year + 1, 3, 1), AssessmentYear = year, AssessmentCount = 1,
                AssessmentNo = $"{Utin}/{year}/1", TaxPayerReferenceNumber = Payer, PeriodID = year - 2020, Months = 12,
                GrossIncome = 500000m, TaxPayable = 25000m, TransactionId = Guid.NewGuid(), CreatedBy = "Test", CreatedDate = DateTime.Now,
                RegMode = "TO", RevenueOfficeId = 1, MaxApprovalCount = 1, ApprovalCount = 1, IsValid = true, IsValidated = true, IsApproved = true
            };
            using (var context = new CyveNoSuiteDataContext())
            {
                context.Assessments.Add(assessment);
                context.PostToGeneralLedger(new[] { assessment }.MapToGeneralLedgerDto("Test"));
                context.SaveChanges();
            }
            return assessment;
        }

        private CyveNoResponse Raise(long assessmentId, string user = Officer)
        {
            using (var entityManager = new EntityManager("DEMO"))
                return entityManager.PostPayerAssessmentsForObjection(new AssessmentObjectionDto { AssessmentId = assessmentId, Income = 300000m, Comments = "Overstated", Status = true },
                    Newtonsoft.Json.JsonConvert.DeserializeObject<ServiceUserInfo>(user), (prn, year) => new List<string> { $"~/CyveNoUploads/AssessmentObjections/DEMO/{prn}/{year}/letter.pdf" });
        }

        private AssessmentObjecttionDetailsApprovalDto Review(string objectionRef, bool approval, bool status = true)
        {
            using (var context = new CyveNoSuiteDataContext())
            {
                var objection = context.AssessmentObjections.Single(x => x.ObjectionRefNo == objectionRef);
                return new AssessmentObjecttionDetailsApprovalDto
                {
                    ObjectionRefNo = objectionRef, AssessmentId = objection.AssessmentId, ObjectionId = objection.ObjectionId, ReferenceNumber = Payer,
                    GrossIncome = 300000m, Comments = "Reviewed", Status = status, IsApproval = approval,
                    UserRole = (int)(approval ? AppUserRoleEnum.Approval : AppUserRoleEnum.Validation)
                };
            }
        }

        private static CyveNoResponse Post(string user, AssessmentObjecttionDetailsApprovalDto input)
        {
            var result = WebTestContext.Controller<AssessmentController>(user).PostAssessmentObjectionValidateDetails(input);
            return ((OkNegotiatedContentResult<CyveNoResponse>)result).Content;
        }

        private static List<string> Queue(string user, bool approval)
        {
            var result = WebTestContext.Controller<AssessmentController>(user).GetAssessmentObjections(new DataSourceLoadOptions(), approval);
            return ((LoadResult)((dynamic)result).Content).data.Cast<AssessmentObjectionViewModel>().Select(x => x.ObjectionRefNo).ToList();
        }

        [Fact]
        public void An_objection_is_validated_and_approved_and_the_assessment_reversed_once()
        {
            var assessment = Approved(2021);
            using (var entityManager = new EntityManager("DEMO"))
                Assert.Contains(entityManager.GetPayerAssessmentsForObjection(Payer), x => x.AssessmentId == assessment.AssessmentId);

            var raised = Raise(assessment.AssessmentId);
            Assert.True(raised.Status, raised.StatusMessage);
            Assert.Equal("Objection has been submitted sucessfully", raised.StatusMessage);
            var objectionRef = (string)raised.ResponseObject;
            Assert.StartsWith(assessment.AssessmentNo + "/", objectionRef);
            Assert.Equal("Objection had previously been raised on this assessment and it's undergoing approval", Raise(assessment.AssessmentId).StatusMessage);

            // The raiser does not check his own objection; two officers validate it (validator, then admin).
            Assert.DoesNotContain(objectionRef, Queue(Officer, false));
            Assert.Contains(objectionRef, Queue(Validator, false));
            Assert.Equal("Transaction Successful", Post(Validator, Review(objectionRef, false)).StatusMessage);
            Assert.DoesNotContain(objectionRef, Queue(Validator, false));
            Assert.Equal("Transaction Successful", Post(WebTestContext.StaffUser, Review(objectionRef, false)).StatusMessage);

            Assert.Contains(objectionRef, Queue(Approver, true));
            Assert.Equal("Transaction Successful", Post(Approver, Review(objectionRef, true)).StatusMessage);
            Assert.DoesNotContain(objectionRef, Queue(Approver, true));

            using (var context = new CyveNoSuiteDataContext())
            {
                var reversed = context.Assessments.Single(x => x.AssessmentId == assessment.AssessmentId);
                Assert.True(reversed.IsDeleted);
                Assert.False(reversed.IsValid);
                var ledger = context.GeneralLedgers.Where(x => x.ReferenceNo == assessment.AssessmentNo).OrderBy(x => x.LedgerId).ToList();
                Assert.Equal(new decimal?[] { null, 25000m }, ledger.Select(x => x.Credit));
                Assert.Equal("2021 Assessment Reversal", ledger.Last().Narration);
                Assert.Single(context.AssessmentObjections.Single(x => x.ObjectionRefNo == objectionRef).AssessmentObjectionDocuments);
            }
            Assert.Equal("unknown assessment information", Raise(assessment.AssessmentId).StatusMessage);
        }

        [Fact]
        public void An_objection_rejected_at_validation_goes_no_further_and_may_be_raised_again()
        {
            var assessment = Approved(2023);
            var objectionRef = (string)Raise(assessment.AssessmentId).ResponseObject;
            Assert.Equal("Transaction Successful", Post(Validator, Review(objectionRef, false, false)).StatusMessage);
            Assert.Equal("unknown assessment objection information", Post(WebTestContext.StaffUser, Review(objectionRef, false)).StatusMessage);
            Assert.DoesNotContain(objectionRef, Queue(Approver, true));
            Assert.True(Raise(assessment.AssessmentId).Status);
        }

        [Fact]
        public void Self_service_portal_reads_the_filing_status_and_the_objections()
        {
            var controller = WebTestContext.Controller<AssessmentController>();
            Assert.Equal($"No assessment filed for {Utin} in 2022", controller.GetTaxFilingInfoStatus(Utin, 2022).StatusMessage);
            Assert.Equal("No record found", controller.GetAssessmentObjections(Payer).StatusMessage);

            var assessment = Approved(2022);
            var filing = controller.GetTaxFilingInfoStatus(Utin, 2022);
            Assert.Equal($"Assessment {assessment.AssessmentNo} approved", filing.StatusMessage);
            Assert.Equal(assessment.CreatedDate, filing.RecordResponseObject.ApprovedDate, TimeSpan.FromSeconds(1));

            Assert.True(Raise(assessment.AssessmentId).Status);
            var objections = controller.GetAssessmentObjections(Payer).RecordResponseObject;
            Assert.Equal(1, objections.Summary.TotalCount);
            Assert.Equal(300000m, objections.Details.Single(x => x.AssessmentId == assessment.AssessmentId).GrossIncome);
        }

        [Fact]
        public void An_assessment_backing_a_tcc_is_not_offered_and_its_objection_is_not_approved()
        {
            var assessment = Approved(2022);
            var objectionRef = (string)Raise(assessment.AssessmentId).ResponseObject;
            var tccNo = "TCC-" + Guid.NewGuid().ToString("N").Substring(0, 10);
            using (var context = new CyveNoSuiteDataContext())
            {
                context.AssessmentObjections.Single(x => x.ObjectionRefNo == objectionRef).IsValidated = true;
                var tcc = new TaxCertificate
                {
                    MerchantId = 1, TccNo = tccNo, TaxPayerReferenceNumber = Payer, PeriodID = 3, TaxYear = 2023, Utin = Utin,
                    IssuedDate = DateTime.Now, ExpiryDate = DateTime.Now.AddYears(1), CreatedBy = "Test", CreatedDate = DateTime.Now, RevenueOfficeId = 1, IsApproved = true
                };
                tcc.TaxCertificatePaymentDetails.Add(new TaxCertificatePaymentDetail { AssessmentId = assessment.AssessmentId, TaxYear = 2022 });
                context.TaxCertificates.Add(tcc);
                context.SaveChanges();
            }

            using (var entityManager = new EntityManager("DEMO"))
                Assert.DoesNotContain(entityManager.GetPayerAssessmentsForObjection(Payer), x => x.AssessmentId == assessment.AssessmentId);
            var refused = Post(Approver, Review(objectionRef, true));
            Assert.False(refused.Status);
            Assert.Equal($"Assessment {assessment.AssessmentNo} cannot be invalidated because it has been used to process Tax Clearance Certificate {tccNo}", refused.StatusMessage);
            using (var context = new CyveNoSuiteDataContext())
                Assert.True(context.Assessments.Single(x => x.AssessmentId == assessment.AssessmentId).IsValid);
        }

        [Fact]
        public void Objection_requests_naming_nothing_known_are_refused()
        {
            Assert.Equal("unknown assessment information", Raise(-1).StatusMessage);
            var unknown = Post(Validator, new AssessmentObjecttionDetailsApprovalDto { ObjectionRefNo = "none", ObjectionId = -1, UserRole = 1 });
            Assert.Equal("unknown assessment objection information", unknown.StatusMessage);

            var summary = WebTestContext.Controller<AssessmentController>().GetAssessmentObjections(" ");
            Assert.Equal("-1", summary.StatusCode);
            Assert.Equal("Invalid input parameter", summary.StatusMessage);
        }
    }
}
