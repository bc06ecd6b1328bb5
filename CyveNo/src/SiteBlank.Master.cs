/*
 * Bare master page with the same content placeholders and form as the main site master, but with
 * no user, menu or anti-forgery logic.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace CyveNo
{
    public class SiteBlank : MasterPage
    {
        protected ContentPlaceHolder PageLevelStyleSection;
        protected ContentPlaceHolder HeadSection;
        protected HtmlForm form1;
        protected ContentPlaceHolder ContentSection;
        protected ContentPlaceHolder PageLevelScriptSection;

        protected void Page_Load(object sender, EventArgs e)
        {
        }

        public bool IsNotDevLibrary { get; set; }
    }
}
