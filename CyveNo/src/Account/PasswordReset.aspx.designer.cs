namespace CyveNo.Account
{
    public partial class PasswordReset
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
