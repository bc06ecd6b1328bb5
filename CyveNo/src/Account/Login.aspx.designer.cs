namespace CyveNo.Account
{
    public partial class Login
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.Panel pnlMerchant;

        protected global::System.Web.UI.WebControls.TextBox txtMerhantCode;

        protected global::System.Web.UI.WebControls.TextBox txtUsername;

        protected global::System.Web.UI.WebControls.TextBox txtPassword;

        protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox chbRememberMe;

        protected global::System.Web.UI.WebControls.Button btnLogin;
    }
}
