/*
 * Objection view page that, on each load, only hands the merchant code and service-user info to
 * client script as "mc" and "sui".
 */
using System;
using CyveNo.Web;

namespace CyveNo.Assessments.Objection
{
    public class View : BasePage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            InitialiseServerVariables();
        }

        private void InitialiseServerVariables()
        {
            ScriptVars.Add("mc", _merchantCode);
            ScriptVars.Add("sui", GetServiceUserInfoObject); //service user info
        }
    }
}
