/*
 * Checks that an annual return upload with two rows sharing a staff ID ends in a failure mail. The
 * rows go into the temporary table through EntityManager, and the summary id it returns is handed
 * to AnnualTaxReturnService.Run. The result is read from the single .eml file that appears in the
 * mail folder.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CyveNo.Core.Domain.Dto;
using CyveNo.Data.Entity;
using CyveNo.Service.Organisation;
using GalriNo.Utilities;
using Xunit;

namespace CyveNo.Tests.Service
{
    public class AnnualTaxReturnServiceTests
    {
        /// <summary>
        /// Every value is a string, as the temporary row holds them, and only the staff ID and UTIN
        /// vary between rows.
        /// </summary>
        private static AnnualReturnsTempDto Row(string staffId, string utin) => new AnnualReturnsTempDto
        {
            StaffId = staffId, Utin = utin, Surname = "Musa", Othernames = "Ibrahim", Months = "12", Income = "3000000",
            BenefitInKind = "0", Pension = "0", HealthInsurance = "0", HousingFund = "0", LifeAssurance = "0", TaxDeducted = "250000"
        };

        [Fact]
        public void Upload_with_a_duplicate_staff_id_is_reported_to_the_agent_by_mail()
        {
            const string folder = "/tmp/cyveno-test-mail";
            Directory.CreateDirectory(folder);
            // Existing mail files are noted so the one new file can be picked out afterwards.
            var before = Directory.GetFiles(folder, "*.eml").ToList();

            long summaryId;
            using (var entityManager = new EntityManager("DEMO"))
            {
                // Both rows use EMP001 with different UTINs, which makes the staff ID the
                // duplicate.
                var insert = entityManager.InsertAnnualReturnsTemp(
                    new List<AnnualReturnsTempDto> { Row("EMP001", "1000000003"), Row("EMP001", "1000000004") },
                    "DEMOb0000000000000000000000000000001", new NameValue<int, int> { Value = 6, Name = 2026 },
                    new NameValue<long> { Value = 1, Name = "Ada Admin" }, "TO", 1);
                Assert.True(insert.Status, insert.StatusMessage);
                summaryId = insert.ResponseObject;
            }

            new AnnualTaxReturnService().Run("DEMO", summaryId);

            var mail = Directory.GetFiles(folder, "*.eml").Except(before).Single();
            var text = File.ReadAllText(mail);
            File.Delete(mail);
            Assert.Contains("Upload Not Successful", text);
        }
    }
}
