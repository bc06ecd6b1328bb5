namespace CyveNo.Account
{
    public partial class ForgotPassword
    {
        protected global::System.Web.UI.WebControls.PlaceHolder phPage;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.TextBox txtEmail;

        protected global::System.Web.UI.WebControls.Button btnUserActivation;

        protected global::System.Web.UI.WebControls.PlaceHolder phPageSuccessful;
    }
}
