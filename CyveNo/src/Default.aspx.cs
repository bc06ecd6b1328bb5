/*
 * Entry page that writes the current user settings to the debug log and then redirects straight to
 * the dashboard.
 */
using CyveNo.Core;
using CyveNo.Core.Logging;
using CyveNo.Web;

namespace CyveNo
{
    public class Default : BasePage
    {
        protected void Page_Load(object sender, System.EventArgs e)
        {
            CyveNoLog.Log.Debug(GetUserSettings);
            
            Response.Redirect(PageRedirectionUrl.Dashboard);
        }
    }
}
