/*
 * Checks that the database holds the DEMO merchant with at least five users, twelve months and
 * some revenue offices, and that a row saved through one context is read by a new context, so data
 * written by one context stays for later ones.
 */
using System.Linq;
using CyveNo.Data;
using Xunit;

namespace CyveNo.Tests.Data
{
    public class SeedModelTests
    {
        [Fact]
        public void Seeded_merchant_users_and_lookups_load_and_a_written_row_is_read_by_a_second_context()
        {
            using (var context = new CyveNoSuiteDataContext())
            {
                var merchant = context.Merchants.Single(x => x.MerchantCode == "DEMO");
                Assert.True(context.PlatformUsers.Count(x => x.MerchantId == merchant.MerchantId) >= 5);
                Assert.Equal(12, context.Months.Count());
                Assert.True(context.RevenueOffices.Any());

                context.Genders.Add(new Gender { GenderType = "Unstated" });
                context.SaveChanges();
            }

            using (var context = new CyveNoSuiteDataContext())
            {
                Assert.Equal(1, context.Genders.Count(x => x.GenderType == "Unstated"));
            }
        }
    }
}
