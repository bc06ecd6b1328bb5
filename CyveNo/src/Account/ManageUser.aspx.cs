/*
 * Prepares the user-management page by publishing server values to client script through
 * ScriptVars on every request, including postbacks.
 */
using System.Collections.Generic;
using GalriNo.Utilities;
using CyveNo.Core;
using CyveNo.Web;

namespace CyveNo.Account
{
    public partial class ManageUser : BasePage
    {
        protected void Page_Load(object sender, System.EventArgs e)
        {
            InitialiseServerVariables();
        }

        private void InitialiseServerVariables()
        {
            ScriptVars.Add("mc", _merchantCode);
            ScriptVars.Add("sui", GetServiceUserInfoObject);
            // ResolveUrl turns the configured service path into one the browser can request.
            ScriptVars.Add("aurl", ResolveUrl(PageRedirectionUrl.AccountServiceUrl));
            ScriptVars.Add("act", GetActionTypes());
            ScriptVars.Add("urt", _entityManager.GetUserRoles());
            ScriptVars.Add("rot", _entityManager.GetRevenueOfficeLookup());
        }

        /// <summary>
        /// Value 0 is the placeholder entry; 1 to 3 are the selectable actions, in the order
        /// listed.
        /// </summary>
        private List<NameValue<int>> GetActionTypes()
        {
            return new List<NameValue<int>>
            {
                new NameValue<int> { Name = "-Select Action-", Value = 0},
                new NameValue<int> { Name = "Activate", Value = 1},
                new NameValue<int> { Name = "Deactivate", Value = 2},
                new NameValue<int> { Name = "Unlock Account", Value = 3}
            };
        }
    }
}
