/*
 * Central settings for the app: fixed limits, app-relative paths to images, pages, email templates
 * and spreadsheet folders, and two values read from app settings with hard-coded fallbacks. Most
 * members are literals, but DefaultMerchantCode and DratetraWebsiteUrl call GalriNoConfigHelper on
 * every read instead of caching a value. The nested DocumentTemplate class groups template and
 * upload paths, all written as "~/" virtual paths that must be mapped before use on disk, for
 * example through CyveNoCoreHelper.GetAppMapPath.
 */
using GalriNo.Configuration;

namespace CyveNo.Core
{
    public class CyveNoConfigs
    {
        public static int LoginLockoutInterval => 3;
        public static int MaxUploadRecordCount
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// The type is unsigned, so the day count can't be negative; it is one day.
        /// </summary>
        public static uint ActivationExpiryPeriodInDays => 1;
        public static string DefaultMerchantLogo => "~/dist/img/logo.png";
        /// <summary>
        /// The literal code is used only when the helper returns null for "MerchantCode"; an empty
        /// string setting is not null, so ?? keeps the empty value and skips the fallback.
        /// </summary>
        public static string DefaultMerchantCode => GalriNoConfigHelper.GetAppSettingValueSafely("MerchantCode") ?? "BRIVIVEX";
        /// <summary>
        /// The same null-only fallback applies here, giving the literal site address when
        /// "DratetraUrl" yields null.
        /// </summary>
        public static string DratetraWebsiteUrl => GalriNoConfigHelper.GetAppSettingValueSafely("DratetraUrl") ?? "http://www.icmaservices.example/";
        /// <summary>
        /// These key names and the paths below are public static fields, not readonly, so any code
        /// can reassign them at run time and every later reader sees the new value.
        /// </summary>
        public static string TransactionSuccessfulKey = "tss_rn";
        public static string ConfirmationPageKey = "tss_ck";
        public static string SelfServiceKey = "tss_ss";
        public static string NoImage = "~/dist/img/user.png";
        public static string ImageFolderPath = "~/PicUploads/";
        public static string ProfileUrl = "~/Account/Profile";

        /// <summary>
        /// Groups the email template views (.cshtml), the downloadable Excel templates and the
        /// upload folders.
        /// </summary>
        public class DocumentTemplate
        {
            public static string ForgotPasswordTemplate = "~/EmailTemplates/ForgotPassword.cshtml";
            public static string AccountActivationTemplate = "~/EmailTemplates/AccountActivation.cshtml";
            public static string UserAccountActivationTemplate = "~/EmailTemplates/UserAccountActivation.cshtml";
            public static string ReturnUploadNotificationEmailTemplate = "~/EmailTemplates/ReturnsUploadTemplates.cshtml";
            public static string PendingRequestEmailTemplate = "~/EmailTemplates/PendingRequestTemplate.cshtml";
            public static string TaxCertificateNotifyEmailTemplate = "~/EmailTemplates/TaxCertificateNotifyTemplate.cshtml";
            public static string AssessmentNoticeNotifyEmailTemplate = "~/EmailTemplates/AssessmentNoticeNotifyTemplate.cshtml";


            /// <summary>
            /// The download templates are .xlsx workbooks, one each for annual returns, annual
            /// remittances and monthly returns.
            /// </summary>
            public static string DownloadAnnualReturnsTemplate = "~/Downloads/AnnualReturnsTemplate.xlsx";
            public static string DownloadAnnualRemittancesTemplate = "~/Downloads/AnnualRemittancesTemplate.xlsx";
            public static string DownloadMonthlyReturnsTemplate = "~/Downloads/MonthlyReturnsTemplate.xlsx";

            /// <summary>
            /// Employed annual returns, remittances and monthly returns are stored under App_Data,
            /// while self-employed returns and assessment objections below go straight under the
            /// web root's CyveNoUploads folder.
            /// </summary>
            public static string UploadEmployeeAnnualReturns = "~/App_Data/CyveNoUploads/AnnualReturns";
            public static string UploadAnnualRemittances = "~/App_Data/CyveNoUploads/Remittances";
            public static string UploadEmployeeMonthlyReturns = "~/App_Data/CyveNoUploads/MonthlyReturns";
            public static string UploadSelfEmployedAnnualReturns = "~/CyveNoUploads/SelfEmployedReturns";

            public static string UploadAssessmentObjections = "~/CyveNoUploads/AssessmentObjections";
       }
    }
}
