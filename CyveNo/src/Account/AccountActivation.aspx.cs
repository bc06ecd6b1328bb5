/*
 * Runs account activation for a reference number passed in the query string. On every request,
 * including postbacks, InitialisePage checks the activation code with
 * _entityManager.VerifyActivationCode. When the check passes, it shows the activation panel and
 * keeps the returned UserSettings for the markup, which reads them through GetItem. On submit,
 * ProcessUserActivation checks both password boxes and then calls ProcessAccountActivation. On
 * success it swaps the form panel for the success panel. The reference number is decoded from the
 * query string once and then kept in ViewState, so postbacks reuse it.
 */
using GalriNo.Extensions;
using System;
using CyveNo.Core.Domain;
using CyveNo.Core.Extensions;
using CyveNo.Utils;
using CyveNo.Web;

namespace CyveNo.Account
{
    public partial class AccountActivation : BasePageSelfService
    {
        /// <summary>
        /// Fixed to NormalUser and passed to both the verify call and the process call, so the two
        /// calls always agree on the activation type.
        /// </summary>
        UserActivationTypeEnum userActivationType = UserActivationTypeEnum.NormalUser;
        private UserSettings _userSettings;

        protected void Page_Load(object sender, EventArgs e)
        {
            InitialisePage();
        }

        private void InitialisePage()
        {
            var userRequest = _entityManager.VerifyActivationCode(GetPayerReferenceNumber, userActivationType);

            if (!userRequest.Status)
            {
                // Returning here leaves _userSettings null, so GetItem yields null for the markup.
                this.ShowMessage(userRequest.StatusMessage, false);
                return;
            }

            phActivation.Visible = true;
            _userSettings = userRequest.ResponseObject;
        }

        /// <summary>
        /// Null when verification failed; markup binding to it must allow for that.
        /// </summary>
        protected UserSettings GetItem
        {
            get { return _userSettings; }
        }

        protected void ProcessUserActivation(object sender, EventArgs e)
        {
            var password = txtPassword.Text;
            var password2 = txtPassword2.Text;

            // A box holding only spaces counts as empty, so such a password is never accepted.
            if (string.IsNullOrWhiteSpace(password) || string.IsNullOrWhiteSpace(password2))
            {
                this.ShowMessage("Password is required", false);
                return;
            }

            // An exact, case-sensitive comparison: "Abc" and "abc" are rejected as a mismatch.
            if (password != password2)
            {
                this.ShowMessage("Password and Confirm Password does not match", false);
                return;
            }

            var result = _entityManager.ProcessAccountActivation(GetPayerReferenceNumber, password, userActivationType, IsSelfServiceAccount);

            if (!result.Status)
            {
                this.ShowMessage(result.StatusMessage, false);
                return;
            }

            phActivation.Visible = false;
            phActivationSuccessful.Visible = true;
        }

        protected string GetPayerReferenceNumber
        {
            get
            {
                // Reads the query string only when ViewState holds nothing yet, so later postbacks
                // use the stored value.
                if (ActivationReferenceNumber.IsNullOrWhiteSpace())
                {
                    // Query-string value 1 is run through FromBase64String before it is stored.
                    this.ActivationReferenceNumber = Request.GetQueryStringValue<string>(1).FromBase64String();
                }
                return ActivationReferenceNumber;
            }
        }

        protected UserType GetUserType
        {
            get { return Request.GetQueryStringValue<UserType>(2); }
        }

        private string ActivationReferenceNumber
        {
            // ToStringOrDefault covers the first request, when the ViewState entry does not yet
            // exist.
            get { return this.ViewState["ActivationReferenceNumber"].ToStringOrDefault(); }
            set { this.ViewState["ActivationReferenceNumber"] = value; }
        }

    }
}
