/*
 * Runs two mailing jobs against seeded database rows and checks the mail they leave in a drop
 * folder. Each test first saves its row through CyveNoSuiteDataContext and then wraps the job in
 * MailsOf. MailsOf returns only the messages that appeared during that run and deletes them, so
 * later tests and runs do not see them. The assertions pick one message by recipient or assessment
 * number and check its headers, body and attachment name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CyveNo.Data;
using CyveNo.Service.Assessments;
using CyveNo.Service.Notifications;
using Xunit;

namespace CyveNo.Tests.Jobs
{
    /// <summary>The background jobs that mail: the pending-work digest and the assessment notice pusher.</summary>
    public class BackgroundJobsTests
    {
        /// <summary>
        /// MailsOf looks only in this folder, so the jobs under test must write their .eml files
        /// here for any mail to be seen.
        /// </summary>
        private const string MailFolder = "/tmp/cyveno-test-mail";

        /// <summary>
        /// Takes a snapshot of the folder, runs the job and diffs the file lists, so mail left by
        /// earlier runs is ignored. The new files are deleted once they have been read.
        /// </summary>
        private static List<string> MailsOf(Action job)
        {
            Directory.CreateDirectory(MailFolder);
            var before = Directory.GetFiles(MailFolder, "*.eml").ToList();
            job();
            var mails = Directory.GetFiles(MailFolder, "*.eml").Except(before).ToList();
            // Strips quoted-printable soft line breaks in both CRLF and LF form, so text that the
            // encoder split across lines can still be matched with Contains.
            var texts = mails.Select(x => File.ReadAllText(x).Replace("=\r\n", "").Replace("=\n", "")).ToList();
            mails.ForEach(File.Delete);
            return texts;
        }

        [Fact]
        public void Employer_returns_awaiting_validation_are_mailed_to_the_validator_of_their_office()
        {
            using (var context = new CyveNoSuiteDataContext())
            {
                context.EmployeeAnnualReturns.Add(new EmployeeAnnualReturn
                {
                    MerchantId = 1, PeriodID = 1, Year = 2021, Months = 12, TaxAgentReferenceNumber = "DEMOb0000000000000000000000000000001",
                    Utin = "1000000004", StaffId = "EMP002", Surname = "Nwosu", Othernames = "Ike", GrossIncome = 2400000m, TaxDeducted = 150000m,
                    TransactionId = Guid.NewGuid(), BatchId = Guid.NewGuid().ToString("N"), CreatedDate = DateTime.Now, CreatedBy = "Test", RegMode = "TO", ReturnsClass = 1
                });
                context.SaveChanges();
            }

            // Single needs exactly one message addressed to the validator among everything this
            // run sent.
            var mail = MailsOf(() => new AnnualReturnsNotification().Run("DEMO")).Single(x => x.Contains("To: \"Vera Validator\" <validator@demo.example>"));
            Assert.Contains("Subject: You Have Notifications", mail);
            Assert.Contains("Annual Returns", mail);
        }

        [Fact]
        public void Approved_assessment_is_mailed_to_the_payer_with_its_notice_rendered_from_the_report()
        {
            using (var context = new CyveNoSuiteDataContext())
            {
                context.Assessments.Add(new Assessment
                {
                    MerchantId = 1, AssessmentDate = DateTime.Now, AssessmentYear = 2024, AssessmentCount = 91, AssessmentNo = "1000000002/2024/91",
                    TaxPayerReferenceNumber = "DEMOa0000000000000000000000000000002", PeriodID = 4, Months = 12, GrossIncome = 4000000m, TaxPayable = 400000m,
                    TransactionId = Guid.NewGuid(), CreatedBy = "Test", CreatedDate = DateTime.Now, RegMode = "TO", RevenueOfficeId = 2,
                    MaxApprovalCount = 1, ApprovalCount = 1, IsValid = true, IsValidated = true, IsApproved = true, IncomeSourceClassifyId = 2
                });
                context.SaveChanges();
            }

            var mail = MailsOf(() => new AssessmentPusherService().RunJob()).Single(x => x.Contains("assessment 1000000002/2024/91"));
            Assert.Contains("chioma@demo.example", mail);
            Assert.Contains("Subject: Notice of Assessment", mail);
            Assert.Contains("filename=\"Assessment Notice 1000000002-2024-91.pdf\"", mail);
            // A second run must send no mail at all, so the pusher may not mail the same approved
            // assessment again.
            Assert.Empty(MailsOf(() => new AssessmentPusherService().RunJob()));
        }
    }
}
