using System;
using System.Collections.Generic;
using System.Linq;
using CyveNo.Data;
using CyveNo.Data.Entity;
using Xunit;
namespace CyveNo.Tests.Scratch
{
    public class ScratchTests
    {
        [Fact]
        public void Scratch()
        {
            using (var c = new CyveNoSuiteDataContext())
            {
                c.Assessments.Add(new Assessment { MerchantId = 1, AssessmentDate = DateTime.Now, AssessmentYear = 2025, AssessmentCount = 1,
                    AssessmentNo = $"1000000001/2025/{Guid.NewGuid():N}", TaxPayerReferenceNumber = "DEMOa0000000000000000000000000000001", PeriodID = 5, Months = 12,
                    GrossIncome = 1000000m, TaxPayable = 10000m, TransactionId = Guid.NewGuid(), CreatedBy = "Test", CreatedDate = DateTime.Now,
                    RegMode = "TO", RevenueOfficeId = 1, MaxApprovalCount = 1, ApprovalCount = 1, IsValid = true, IsValidated = true, IsApproved = true, IncomeSourceClassifyId = 3 });
                c.SaveChanges();
            }
            using (var e = new EntityManager("DEMO"))
            {
                try { var r = e.SendApprovedDirectAssessmentToRecipentEmailAsync(null, null).Result; throw new Exception("R: " + r.Status + " " + r.StatusMessage); }
                catch (AggregateException x) { throw x.InnerException; }
            }
        }
    }
}
