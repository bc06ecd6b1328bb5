/*
 * Serves both the signed-in password change and the emailed password reset on one page, keeping
 * the mode in ViewState. On first load Page_Load reads the reset flag and code that
 * PasswordReset.aspx leaves in session keys "et" and "actCode", or takes a user id from the query
 * string, saves it under "uid" and redirects back to this page. InitialisePage then runs on every
 * request, including postbacks, to reload _userSettings, because that field is not kept between
 * requests. ProcessChangePassword checks the form, calls the change or reset service and logs the
 * user out on success.
 */
using System;
using GalriNo.Extensions;
using GalriNo.Web.Configuration;
using CyveNo.Core;
using CyveNo.Core.Domain;
using CyveNo.Core.Extensions;
using CyveNo.Utils;
using CyveNo.Web;

namespace CyveNo.Account
{
    public partial class ChangePassword : BasePageSelfService
    {
        /// <summary>
        /// Not kept across postbacks; InitialisePage reloads it on each request before any button
        /// handler reads it.
        /// </summary>
        private UserSettings _userSettings;

        //Change Password
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // Only a stored value of 1 selects reset mode; any other value selects change
                // mode.
                IsPasswordReset = SessionManager.Get<int>("et").ToOrDefault<int>() == 1;

                if (IsPasswordReset)
                {
                    //get activation code from password reset email
                    GetActivationCode = SessionManager.Get<string>("actCode", string.Empty);
                }
                else ManageChangePassword();

                //clear sessions
                SessionManager.Remove("et");
                // Both keys are removed so a later visit does not pick them up; when
                // ManageChangePassword redirects, Response.Redirect ends the request before this
                // point.
                SessionManager.Remove("actCode");
            }
            // Runs on postbacks too, so _userSettings is in place when ProcessChangePassword fires
            // after Page_Load.
            InitialisePage();
        }

        private void InitialisePage()
        {
            // Change mode is checked first, so if both a user id and the reset flag were set the
            // page would act as a change.
            if (IsChangePassword)
            {
                //change password
                _userSettings = _entityManager.GetUserSettings(UserId);

                // Returning here leaves _userSettings null, so ProcessChangePassword will refuse
                // the submit.
                if (_userSettings is null)
                {
                    ShowMessage("Error processing request. Please try again", false);
                    return;
                }

                phPage.Visible = true;
            }
            else if (IsPasswordReset) ManagePasswordReset();
        }

        /// <summary>
        /// Two-step hand-off: with a non-zero id from GetUserId, it checks the user exists, saves
        /// the id in session as "uid" and redirects back to this page; on that second load there is
        /// no id in the query string, so the id is read from session into ViewState and the session
        /// copy removed. A zero id there hides the page and shows an error.
        /// </summary>
        private void ManageChangePassword()
        {
            //get user id from query string, verify it
            var userId = GetUserId;
            // True unless the id is null or 0.
            if (userId is not (null or 0))
            {
                // If the user does not exist, ValidateUser has already shown the error and nothing
                // more happens.
                if (ValidateUser(userId.To<long>()))
                {
                    SessionManager.Save("uid", userId.To<long>());
                    Response.Redirect(PageRedirectionUrl.ChangePassword);
                }
            }
            else
            {
                //kindly user userid from session
                //after redirection and remove
                UserId = SessionManager.Get<long>("uid", 0).ToOrDefault<long>();
                if (UserId == 0)
                {
                    ShowMessage("Error processing request. Please try again", false);
                    phPage.Visible = false;
                }

                //remove and return
                SessionManager.Remove("uid");
            }
        }

        /// <summary>
        /// Runs on every request in reset mode, so the code is verified again on each postback; on
        /// success the service returns the user's settings, and the current-password field is
        /// hidden to match ProcessChangePassword, which asks for it only in change mode.
        /// </summary>
        private void ManagePasswordReset()
        {
            //verifiy activation code
            var response = _entityManager.VerifyActivationCode(GetActivationCode, UserActivationTypeEnum.PasswordReset);
            if (response.Status is false)
            {
                ShowMessage(response.StatusMessage, false); 
                return;
            }

            _userSettings = response.ResponseObject;
            phPage.Visible = true;
            phShowCurrentPassword.Visible = false;
        }

        /// <summary>
        /// Returns false both when the user is not found and when IsUserExist throws; in the throw
        /// case the exception message is put into the shown error.
        /// </summary>
        protected bool ValidateUser(long userId)
        {
            //check is username exist/or obtain username
            var isValidUser = false;
            string responseMessage = null;
            try
            {
                isValidUser = _entityManager.IsUserExist(userId);
            }
            catch (Exception ex) { responseMessage = ex.Message; }

            if (!isValidUser)
                ShowMessage($"Error processing request. {responseMessage}. Please try again", false);

            return isValidUser;
        }

        protected UserSettings GetItem => _userSettings;

        /// <summary>
        /// Stored in ViewState so the id read from session on the second load survives the form
        /// postback.
        /// </summary>
        private long UserId { get => ViewState["UserId"].ToOrDefault<long>(); set => ViewState["UserId"] = value; }

        /// <summary>
        /// Takes query-string value 1, decodes it with FromBase64String and converts it to long;
        /// ManageChangePassword treats null and 0 alike as no id.
        /// </summary>
        protected long? GetUserId => Request.GetQueryStringValue<string>(1).FromBase64String().ToOrDefault<long>();

        /// <summary>
        /// Example: reset mode gives "Reset Password"; UserId 42 outside reset gives "Change
        /// Password"; neither gives null.
        /// </summary>
        protected string GetTitle => IsPasswordReset ? "Reset Password" : UserId > 0 ? "Change Password" : null;

        private string GetActivationCode { get => ViewState["ActivationCode"].ToStringOrDefault(string.Empty); set => ViewState["ActivationCode"] = value; }

        protected string ResponseMessage { get => ViewState["ResponseMessage"].ToStringOrDefault(); set => ViewState["ResponseMessage"] = value; }

        protected bool IsPasswordReset { get => ViewState["IsPasswordReset"].ToOrDefault<bool>(); set => ViewState["IsPasswordReset"] = value; }

        /// <summary>
        /// Derived from the ViewState UserId, so a positive id set by ManageChangePassword means
        /// change mode on every later postback.
        /// </summary>
        protected bool IsChangePassword => UserId > 0;

        /// <summary>
        /// Checks run in order: loaded settings, current password (change mode only), both new
        /// fields non-blank, then an exact, case-sensitive match of the two.
        /// </summary>
        protected void ProcessChangePassword(object sender, EventArgs e)
        {
            var txtCurrentPasswordVal = txtCurrentPassword.Text;
            var txtPasswordVal = txtPassword.Text;
            var txtPassword2Val = txtPassword2.Text;

            if (_userSettings is null)
            {
                ShowMessage("Error processing request. Username is required", false);
                return;
            }

            if (IsChangePassword && string.IsNullOrWhiteSpace(txtCurrentPasswordVal))
            {
                ShowMessage("Current Password is required", false);
                return;
            }

            if (string.IsNullOrWhiteSpace(txtPasswordVal) || string.IsNullOrWhiteSpace(txtPassword2Val))
            {
                ShowMessage("Password/Confirm Password is required", false);
                return;                
            }
            
            if (txtPasswordVal != txtPassword2Val)
            {
                ShowMessage("Password and Confirm Password does not match", false);
                return;
            }

            CyveNoResponse response = null;

            //check request type
            if (IsChangePassword)
                //initiate change process
                response = _entityManager.UserPasswordChange(_userSettings.UserId, txtCurrentPasswordVal, txtPasswordVal);
            else if (IsPasswordReset)
                //user password reset
                response = _entityManager.UserPasswordReset(_userSettings.UserId, txtPasswordVal, GetActivationCode);
            else
            {
                // Reached only when neither mode is set, for example UserId 0 with no reset flag.
                ShowMessage("Error processing error", false);
                return;
            }

            if (response.Status is false)
            {
                ShowMessage(response.StatusMessage, false); 
                return;
            }

            // Kept in ViewState for the success panel to display.
            ResponseMessage = response.StatusMessage;

            //clear session/logout
            WebHelper.LogOut();

            //hide page object
            //show success page
            phPage.Visible = false;
            // The user is logged out after a successful change or reset, then the form is swapped
            // for the success panel.
            phPageSuccessful.Visible = true;
        }
    }
}
