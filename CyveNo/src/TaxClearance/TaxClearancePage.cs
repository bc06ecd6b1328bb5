using System;
using CyveNo.Web;

namespace CyveNo.TaxClearance
{
    /// <summary>
    /// Base of the TCC pages, and the page class of those that need nothing more: the script values their calls to
    /// the TCC API take (merchant, service user, API base).
    /// </summary>
    public class TaxClearancePage : BasePage
    {
        protected override void OnLoad(EventArgs e)
        {
            ScriptVars.Add("mc", _merchantCode);
            ScriptVars.Add("sui", GetServiceUserInfoObject); //service user info
            ScriptVars.Add("turl", ResolveUrl(Core.PageRedirectionUrl.TaxClearanceServiceUrl));
            base.OnLoad(e);
        }
    }
}
