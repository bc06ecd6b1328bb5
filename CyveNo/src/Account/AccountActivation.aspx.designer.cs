namespace CyveNo.Account
{
    public partial class AccountActivation
    {
        protected global::System.Web.UI.WebControls.PlaceHolder phActivation;
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        protected global::System.Web.UI.WebControls.TextBox txtPassword;
        protected global::System.Web.UI.WebControls.TextBox txtPassword2;
        protected global::System.Web.UI.WebControls.Button btnUserActivation;
        protected global::System.Web.UI.WebControls.PlaceHolder phActivationSuccessful;
    }
}
