/*
 * Handles the sign-in form: on first load it shows the institution-code panel only when no
 * merchant code is already known. ProcessLogin checks the three fields, asks
 * Authentication.ValidateLogin for a status and maps each status to a redirect or a message. On
 * success ManageSession stores the credentials in a login cookie or in session, depending on the
 * remember-me box and browser cookie support.
 */
using System;
using CyveNo.Core;
using CyveNo.Core.Domain;
using CyveNo.Web;
using CyveNo.Web.Utilities;

namespace CyveNo.Account
{
    public partial class Login : BasePageSelfService
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // A known merchant code hides the panel but still fills the field, since
                // ProcessLogin reads the code from the text box and requires it non-blank.
                pnlMerchant.Visible = string.IsNullOrWhiteSpace(_merchantCode);
                txtMerhantCode.Text = _merchantCode;
                btnLogin.Focus();
            }
        }

        protected void ProcessLogin(object sender, EventArgs e)
        {
            var txtUsernameVal = txtUsername.Text;
            var txtPasswordVal = txtPassword.Text;
            // Upper-cased before the checks and the login call; a null Text stays null and fails
            // the blank check below.
            var txtInstitutionCode = txtMerhantCode.Text?.ToUpper();

            //check if app is disabled
            if (Global.Configs.IsAppDisabled == "true") Response.Redirect(PageRedirectionUrl.Information);

            if (string.IsNullOrWhiteSpace(txtUsernameVal) || string.IsNullOrWhiteSpace(txtPasswordVal) ||
                string.IsNullOrWhiteSpace(txtInstitutionCode))
            {
                ShowMessage("InstitutionCode/Email/Password is required", false);
                return;
            }

            var processLogin = Authentication.ValidateLogin(txtUsernameVal, txtPasswordVal, txtInstitutionCode);

            //process login type
            switch (processLogin)
            {
                case UserAuthStatus.Success:
                    ManageSession(txtUsernameVal, txtPasswordVal, txtInstitutionCode, chbRememberMe.Checked);
                    Response.Redirect(PageRedirectionUrl.Home);
                    break;
                case UserAuthStatus.Failed:
                    ShowMessage("Invalid Credentials", false);
                    break;
                case UserAuthStatus.PasswordExpired:
                    // Expired passwords go to ChangePassword with the user's id appended as a path
                    // segment.
                    var userSetting = _entityManager.GetUserSettings(txtUsernameVal);
                    Response.Redirect($"{PageRedirectionUrl.ChangePassword}/{userSetting.UserId}");
                    break;
                case UserAuthStatus.Disabled:
                    ShowMessage("User Account has been disabled. Kindly contact your administrator", false);
                    break;
                case UserAuthStatus.PendingActivation:
                    ShowMessage("You have not activated your account. Kindly follow instruction in the activation email", false);
                    break;
                case UserAuthStatus.PendingPasswordReset:
                    ShowMessage("There's pending request to reset your passsword. Kindly follow instruction in the password reset email", false);
                    break;
                case UserAuthStatus.Locked:
                    ShowMessage("Your Account has been locked, due to multiple login attempt. Kindly contact your administrator", false);
                    break;
                // Any other status is treated as a failed login.
                default:
                    ShowMessage("Invalid Credentials", false);
                    break;
            }
        }

        /// <summary>
        /// Remember-me with a browser that reports cookie support gets a login cookie with expiry
        /// argument 1 (one day, per the note); every other case stores the credentials in session.
        /// </summary>
        private void ManageSession(string username, string password, string merchant, bool isRememberMe)
        {
            if (isRememberMe)
            {
                //1 day expiry
                if (Request.Browser.Cookies)
                    CookieLoginHelper.CreateLoginCookie(username, password, merchant, 1);
                else CookieLoginHelper.CreateLoginSession(username, password, merchant);
            }
            else CookieLoginHelper.CreateLoginSession(username, password, merchant);
        }
    }
}
