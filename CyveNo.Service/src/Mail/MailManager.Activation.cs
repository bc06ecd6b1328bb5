/*
 * Prepares the activation mail model and sends it. The model gets the merchant's display name, an
 * absolute logo path and, unless the caller gave one, an activation link. The user type then picks
 * one of two templates, and the mail goes to the model's address.
 */
using GalriNo.Extensions;
using GalriNo.IO.Extensions;
using GalriNo.Utilities;
using System.Collections.Generic;
using CyveNo.Core;
using CyveNo.Core.Extensions;
using CyveNo.Core.Mail;
using CyveNo.Service.Mail.Models;

namespace CyveNo.Service.Mail
{
    public partial class MailManager
    {
        /// <summary>
        /// Mails a new account its activation link ({server}/Account/AccountActivation/{base64 code}/{user type}):
        /// self-service payers and agents get the AccountActivation template, staff users the UserAccountActivation one.
        /// </summary>
        public void SendAccountActivationEmail(ActivationEmailViewModel model)
        {
            model.MerchantName = _mailSettings.MerchantName;
            model.MerchantLogoFilePath = _mailSettings.MerchantLogo;
            // A blank logo setting falls back to the configured default before mapping, so the
            // path below is never mapped from an empty value.
            if (string.IsNullOrWhiteSpace(model.MerchantLogoFilePath))
                model.MerchantLogoFilePath = CyveNoConfigs.DefaultMerchantLogo;

            model.MerchantLogoFilePath = CyveNoCoreHelper.GetAppMapPath(model.MerchantLogoFilePath).ToFileInfo().FullName;

            // A caller-supplied URL is kept as is. Otherwise the link is the activate-account page
            // URL with a trailing slash, then the code as base64, a slash, and the user type's
            // integer value.
            if (string.IsNullOrWhiteSpace(model.ActivationUrl))
                model.ActivationUrl = CyveNoCoreHelper.ResolveServerUrlFromBaseUrl(_tssServerDto, PageRedirectionUrl.ActivateAccount).EnsureEndsWith('/')
                                      + model.ActivationCode.ToBase64String() + "/" + (int)model.UserType;

            // Only the two self-service user types get the account template; every other user type
            // gets the user template.
            var isSelfService = model.UserType == Core.Domain.UserType.SelfServicePayer || model.UserType == Core.Domain.UserType.SelfServiceAgent;
            var templateFilePath = CyveNoCoreHelper.GetAppMapPath(isSelfService
                ? CyveNoConfigs.DocumentTemplate.AccountActivationTemplate
                : CyveNoConfigs.DocumentTemplate.UserAccountActivationTemplate).ToFileInfo().FullName;

            IEmailContent emailContent = new EmailContent
            {
                Subject = "Account Activation",
                To = new List<NameValue>() { new NameValue(model.PayerName, model.Email) }
            };

            // A new mail service per call, built on the manager's mail settings, renders the
            // chosen template with the model and sends it.
            var mailService = new TssMailService(_mailSettings);
            mailService.Send(emailContent, templateFilePath, model);
        }
    }
}
