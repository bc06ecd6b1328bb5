/*
 * Handles the forgot-password form: it checks the email is present, asks the service to process
 * it, queues the reset email as a Hangfire background job, logs out any session and swaps the form
 * for a success panel showing ResponseMessage.
 */
using System;
using Hangfire;
using GalriNo.Extensions;
using GalriNo.Utilities;
using CyveNo.Core.Domain.Dto;
using CyveNo.Service.Mail;
using CyveNo.Utils;
using CyveNo.Web;

namespace CyveNo.Account
{
    public partial class ForgotPassword : BasePageSelfService
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack) phPage.Visible = true;
        }

        protected string ResponseMessage { get => ViewState["ResponseMessage"].ToStringOrDefault(); set => ViewState["ResponseMessage"] = value; }

        protected void ProcessRequest(object sender, EventArgs e)
        {
            var emailAddress = txtEmail.Text;

            if (string.IsNullOrWhiteSpace(emailAddress))
            {
                ShowMessage("Email address is required", false);
                return;
            }

            var response = _entityManager.ProcessForgotEmail(emailAddress);

            if (response.Status is false)
            {
                ShowMessage(response.StatusMessage, false);
                return;
            }

            var nameAndEmail = new NameValue(response.ResponseObject.Name, emailAddress);
            // Enqueue records the call with its argument values now; a Hangfire worker sends the
            // email later, so the request does not wait on mail delivery.
            BackgroundJob.Enqueue<MailManagerService>(x => x.SendForgotPasswordEmail(_merchantCode, ServerDto, response.ResponseObject.Value, nameAndEmail));
            ResponseMessage = $"Email has been sent to {emailAddress}. Kindly check your mailbox to continue.";

            //clear session
            WebHelper.LogOut();

            phPage.Visible = false;
            phPageSuccessful.Visible = true;
        }
    }
}
