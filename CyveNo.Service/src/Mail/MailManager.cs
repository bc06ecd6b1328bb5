/*
 * Builds and sends merchant-branded emails from file templates. A MailManager belongs to one
 * merchant: its constructor loads that merchant's mail settings once, and every send method then
 * stamps the merchant name and logo onto the view model, turns the logo and template into full
 * file paths, and passes content, template and model to a new TssMailService. MailManagerService
 * is a thin facade that creates a fresh MailManager on each call. Outside the password and
 * activation emails it passes a null server DTO, which only the forgot-password flow reads.
 */
using GalriNo.Extensions;
using GalriNo.IO.Extensions;
using GalriNo.Utilities;
using System.Collections.Generic;
using CyveNo.Core;
using CyveNo.Core.Domain.Dto;
using CyveNo.Core.Extensions;
using CyveNo.Core.Mail;
using CyveNo.Data.Entity;
using CyveNo.Service.Mail.Models;

namespace CyveNo.Service.Mail
{
    public partial class MailManager: CyveNoServiceBase
    {
        /// <summary>
        /// Read only when SendForgotPasswordEmail has to build a reset URL; null when the facade's
        /// notification or generic send methods create the manager.
        /// </summary>
        private readonly TssServerDto _tssServerDto;
        /// <summary>
        /// Supplies the merchant name, logo and the settings handed to every TssMailService this
        /// manager creates.
        /// </summary>
        private readonly MailSettingsDto _mailSettings;

        public MailManager(string merchantCode, TssServerDto tssServerDto)
        {
            _tssServerDto = tssServerDto;
            _entityManager = new EntityManager(merchantCode);
            // The entity manager must be created for this merchant first, because the settings are
            // read through it.
            _mailSettings = _entityManager.GetMerchantMailSettingsDto();
        }

        public void SendForgotPasswordEmail(ActivationEmailViewModel model)
        {
            model.MerchantName = _mailSettings.MerchantName;
            model.MerchantLogoFilePath = _mailSettings.MerchantLogo;
            if (string.IsNullOrWhiteSpace(model.MerchantLogoFilePath))
                model.MerchantLogoFilePath = _mailSettings.MerchantLogo;

            // Falls back to the configured default logo when the merchant has none, so the
            // template always receives a logo path.
            if (string.IsNullOrWhiteSpace(model.MerchantLogoFilePath))
                model.MerchantLogoFilePath = CyveNoConfigs.DefaultMerchantLogo;

            // Maps the app-relative logo path to an absolute file path before it reaches the
            // template.
            model.MerchantLogoFilePath = CyveNoCoreHelper.GetAppMapPath(model.MerchantLogoFilePath).ToFileInfo().FullName;
            
            // A reset link is built only when the caller left ActivationUrl blank: the server's
            // password-reset page URL, forced to end in '/', followed by the activation code as a
            // Base64 string.
            if (string.IsNullOrWhiteSpace(model.ActivationUrl))
                model.ActivationUrl = CyveNoCoreHelper.ResolveServerUrlFromBaseUrl(_tssServerDto, PageRedirectionUrl.PasswordReset).EnsureEndsWith('/') + model.ActivationCode.ToBase64String();

            var templateFilePath = CyveNoCoreHelper.GetAppMapPath(CyveNoConfigs.DocumentTemplate.ForgotPasswordTemplate).ToFileInfo().FullName;

            // The subject is fixed, and the only recipient is the payer's name and email from the
            // model.
            IEmailContent emailContent = new EmailContent
            {
                Subject = "Password Reset Request",
                To = new List<NameValue>() { new NameValue(model.PayerName, model.Email) }
            };

            var mailService = new TssMailService(_mailSettings);
            mailService.Send(emailContent, templateFilePath, model);
        }
        /// <summary>
        /// The caller supplies the subject and recipients in emailContent; only the template, the
        /// configured returns-upload notification, is chosen here.
        /// </summary>
        public void SendEmployerAnnualReturnsNotification(ReturnsUploadViewModel model, IEmailContent emailContent)
        {
            model.MerchantName = _mailSettings.MerchantName;
            model.MerchantLogoFilePath = _mailSettings.MerchantLogo;
            if (string.IsNullOrWhiteSpace(model.MerchantLogoFilePath))
                model.MerchantLogoFilePath = _mailSettings.MerchantLogo;

            if (string.IsNullOrWhiteSpace(model.MerchantLogoFilePath))
                model.MerchantLogoFilePath = CyveNoConfigs.DefaultMerchantLogo;

            model.MerchantLogoFilePath = CyveNoCoreHelper.GetAppMapPath(model.MerchantLogoFilePath).ToFileInfo().FullName;
            var templateFilePath = CyveNoCoreHelper.GetAppMapPath(CyveNoConfigs.DocumentTemplate.ReturnUploadNotificationEmailTemplate).ToFileInfo().FullName;

            var mailService = new TssMailService(_mailSettings);
            mailService.Send(emailContent, templateFilePath, model);
        }
        /// <summary>
        /// Same branding steps as the returns notification, but sent with the configured tax
        /// certificate notification template.
        /// </summary>
        public void SendTaxCertificates(TaxCertificateNotificationViewModel model, IEmailContent emailContent)
        {
            model.MerchantName = _mailSettings.MerchantName;
            model.MerchantLogoFilePath = _mailSettings.MerchantLogo;
            if (string.IsNullOrWhiteSpace(model.MerchantLogoFilePath))
                model.MerchantLogoFilePath = _mailSettings.MerchantLogo;

            if (string.IsNullOrWhiteSpace(model.MerchantLogoFilePath))
                model.MerchantLogoFilePath = CyveNoConfigs.DefaultMerchantLogo;

            model.MerchantLogoFilePath = CyveNoCoreHelper.GetAppMapPath(model.MerchantLogoFilePath).ToFileInfo().FullName;
            var templateFilePath = CyveNoCoreHelper.GetAppMapPath(CyveNoConfigs.DocumentTemplate.TaxCertificateNotifyEmailTemplate).ToFileInfo().FullName;

            var mailService = new TssMailService(_mailSettings);
            mailService.Send(emailContent, templateFilePath, model);
        }
        /// <summary>
        /// Generic form of the sends above. templateFilePath is app-relative and is mapped to a
        /// full path here, and the constraint ensures the model has the branding fields set below.
        /// </summary>
        public void SendMail<TModel>(TModel model, IEmailContent emailContent, string templateFilePath) where TModel : MailServiceBaseViewModel
        {
            model.MerchantName = _mailSettings.MerchantName;
            model.MerchantLogoFilePath = _mailSettings.MerchantLogo;
            if (string.IsNullOrWhiteSpace(model.MerchantLogoFilePath))
                model.MerchantLogoFilePath = _mailSettings.MerchantLogo;

            if (string.IsNullOrWhiteSpace(model.MerchantLogoFilePath))
                model.MerchantLogoFilePath = CyveNoConfigs.DefaultMerchantLogo;

            model.MerchantLogoFilePath = CyveNoCoreHelper.GetAppMapPath(model.MerchantLogoFilePath).ToFileInfo().FullName;
            templateFilePath = CyveNoCoreHelper.GetAppMapPath(templateFilePath).ToFileInfo().FullName;

            var mailService = new TssMailService(_mailSettings);
            mailService.Send(emailContent, templateFilePath, model);
        }
    }

    /// <summary>
    /// Each method opens a new MailManager for the given merchant code, so every call reloads that
    /// merchant's mail settings.
    /// </summary>
    public class MailManagerService : CyveNoServiceBase
    {
        /// <summary>
        /// Wraps the name/value pair into the view model: the name becomes PayerName and the value
        /// becomes the email address.
        /// </summary>
        public void SendForgotPasswordEmail(string merchantCode, TssServerDto tssServerDto, string activationCode, NameValue nameAndEmail)
        {
            var mailManager = new MailManager(merchantCode, tssServerDto);
            mailManager.SendForgotPasswordEmail(new ActivationEmailViewModel()
            {
                PayerName = nameAndEmail.Name,
                Email = nameAndEmail.Value,
                ActivationCode = activationCode
            });
        }
        /// <summary>
        /// Same as the forgot-password wrapper, but also passes the user type to the activation
        /// email.
        /// </summary>
        public void SendAccountActivationEmail(string merchantCode, TssServerDto tssServerDto, string activationCode, NameValue nameAndEmail, Core.Domain.UserType userType)
        {
            var mailManager = new MailManager(merchantCode, tssServerDto);
            mailManager.SendAccountActivationEmail(new ActivationEmailViewModel()
            {
                PayerName = nameAndEmail.Name,
                Email = nameAndEmail.Value,
                ActivationCode = activationCode,
                UserType = userType
            });
        }
        /// <summary>
        /// A null server DTO is passed because this email builds no reset URL.
        /// </summary>
        public void SendEmployerAnnualReturnsNotification(string merchantCode, ReturnsUploadViewModel model, IEmailContent emailContent) {
            var mailManager = new MailManager(merchantCode, null);
            mailManager.SendEmployerAnnualReturnsNotification(model, emailContent);
        }
        public void SendTaxCertificates(string merchantCode, TaxCertificateNotificationViewModel model, IEmailContent emailContent)
        {
            var mailManager = new MailManager(merchantCode, null);
            mailManager.SendTaxCertificates(model, emailContent);
        }
        /// <summary>
        /// Also uses a null server DTO; the caller supplies the template path and the content.
        /// </summary>
        public void SendMail<TModel>(string merchantCode, TModel model, IEmailContent emailContent, string templateFilePath) where TModel : MailServiceBaseViewModel
        {
            var mailManager = new MailManager(merchantCode, null);
            mailManager.SendMail(model, emailContent, templateFilePath);
        }
    }
}
