/*
 * Adds the self-service user's reference number (null for staff) and the TCC years to the page
 * script.
 */
using System;

namespace CyveNo.TaxClearance
{
    public class TaxClearanceApplication : TaxClearancePage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            ScriptVars.Add("sa", GetUserSettings.IsSelfServiceUser ? GetUserSettings.ReferenceNumber : null);
            ScriptVars.Add("yrs", _entityManager.GetTccYears());
        }
    }
}
