namespace CyveNo.Account
{
    public partial class ChangePassword
    {
        protected global::System.Web.UI.WebControls.PlaceHolder phPage;

        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::System.Web.UI.WebControls.PlaceHolder phShowCurrentPassword;

        protected global::System.Web.UI.WebControls.TextBox txtCurrentPassword;

        protected global::System.Web.UI.WebControls.TextBox txtPassword;

        protected global::System.Web.UI.WebControls.TextBox txtPassword2;

        protected global::System.Web.UI.WebControls.Button btnUserActivation;

        protected global::System.Web.UI.WebControls.PlaceHolder phPageSuccessful;
    }
}
