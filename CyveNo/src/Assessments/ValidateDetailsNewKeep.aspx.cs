/*
 * A plain ASP.NET page that derives from Page rather than BasePage, so it has no ScriptVars or
 * entity manager, and its load handler does nothing.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using GalriNo.Utilities;
using CyveNo.Core.Domain;
using CyveNo.Utils;
using CyveNo.Web;

namespace CyveNo.Assessments
{
    public class ValidateDetailsNewKeep : System.Web.UI.Page
    {

        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
