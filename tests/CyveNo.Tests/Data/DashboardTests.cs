/*
 * Runs EntityManager's dashboard, menu and profile queries for merchant DEMO against the stored
 * data: payer counts limited to a user's revenue offices, menu entries limited by the user, and
 * office lookups by a user's office ids.
 */
using System.Collections.Generic;
using System.Linq;
using CyveNo.Core.Domain;
using CyveNo.Data.Entity;
using Xunit;

namespace CyveNo.Tests.Data
{
    public class DashboardTests
    {
        [Fact]
        public void Dashboard_counts_the_offices_payers_against_the_merchants_total()
        {
            using (var entityManager = new EntityManager("DEMO"))
            {
                // With only office 2 given, the Taxpayers entry's Count covers that office while
                // TotalCount covers the whole merchant, so Count must be smaller yet at least 1.
                var office2 = entityManager.GetPayerTypeSummary(new ServiceUserInfo { UserId = 3, RevenueOffices = new List<long> { 2 } });
                var payers = office2.Single(x => x.Name == "Taxpayers");

                Assert.Equal(5, office2.Count);
                Assert.True(payers.Count < payers.TotalCount);
                Assert.True(payers.Count >= 1);
            }
        }

        [Fact]
        public void Menu_holds_only_the_items_granted_to_the_user()
        {
            // GetAppMenu is static and takes the merchant code from the user info, not from an
            // EntityManager instance.
            var admin = EntityManager.GetAppMenu(new TssUserInfo { UserId = 1, MerchantCode = "DEMO" });
            var payer = EntityManager.GetAppMenu(new TssUserInfo { UserId = 6, MerchantCode = "DEMO", UserType = UserType.Payer });

            Assert.Contains(admin, x => x.Url.Contains("ManageUser"));
            Assert.DoesNotContain(payer, x => x.Url.Contains("ManageUser"));
            Assert.Contains(payer, x => x.Url.Contains("Assessments/View"));
        }

        [Fact]
        public void Profile_lists_the_users_own_revenue_offices()
        {
            using (var entityManager = new EntityManager("DEMO"))
            {
                var user = entityManager.GetUserSettings("hq@demo.example");
                // Every office id the user holds must come back as a row, so the two counts match.
                Assert.Equal(user.RevenueOffices.Count, entityManager.GetRevenueOffice(user.RevenueOffices).Count);
                Assert.Single(entityManager.GetRevenueOffice(entityManager.GetUserSettings("approver@demo.example").RevenueOffices));
            }
        }
    }
}
