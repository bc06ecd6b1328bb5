/*
 * Shows the signed-in user's profile: each load looks up the revenue offices whose ids are in the
 * user's settings and binds them to the rpRevenueOffices repeater.
 */
using System;
using System.Collections.Generic;
using CyveNo.Core.Domain;
using CyveNo.Web;

namespace CyveNo.Account
{
    public partial class Profile : BasePage
    {
        protected void Page_Load(object sender, EventArgs e) =>
            LoadRevenuesOffices(GetUser.RevenueOffices);

        protected UserSettings GetUser => GetUserSettings;

        private void LoadRevenuesOffices(List<long> revenueOffices)
        {
            var rOffices = _entityManager.GetRevenueOffice(revenueOffices);
            rpRevenueOffices.DataSource = rOffices;
            rpRevenueOffices.DataBind();
        }
    }
}
