/*
 * Builds the home dashboard for the signed-in user. On the first request it binds a payer-type
 * summary for staff users and a list of pending notification tasks. LoadPendingTaskSummary and
 * GetNotificationTypeName turn each pending task into a label, a record count and a resolved link.
 * The markup reads the other properties for the profile link and two configured payment URLs.
 * Whether the user is self-service decides which summaries appear and where the profile link
 * points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using CyveNo.Core;
using CyveNo.Core.Domain;
using GalriNo.Utilities;
using CyveNo.Core.Extensions;

namespace CyveNo.Home
{
    public class Dashboard : CyveNo.Web.BasePage
    {
        protected PlaceHolder plPayerSummary;


        protected Repeater rpDashboard;

        protected PlaceHolder phPendingTaskSummary;

        protected Repeater rpEmployerAnnualReturnsValidation;

        /// <summary>
        /// Binding runs only on the first request, not on postbacks. The payer summary visibility
        /// is set again on every request and is hidden for self-service users.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                InitialPageControl();
            }

            plPayerSummary.Visible = !GetUserSettings.IsSelfServiceUser;
        }


        protected void InitialPageControl()
        {
            // Only non-self-service users get the payer-type summary; for self-service users
            // rpDashboard is left unbound.
            if (!GetUserSettings.IsSelfServiceUser)
            {
                rpDashboard.DataSource = _entityManager.GetPayerTypeSummary(GetServiceUserInfoObject);
                rpDashboard.DataBind();
            }


            var pendingTaskSummaryList = LoadPendingTaskSummary();


            // With no pending notifications the whole placeholder is hidden, and the repeater is
            // left unbound rather than bound to an empty list.
            phPendingTaskSummary.Visible = pendingTaskSummaryList.Any();
            if (pendingTaskSummaryList.Any())
            {
                rpEmployerAnnualReturnsValidation.DataSource = pendingTaskSummaryList;
                rpEmployerAnnualReturnsValidation.DataBind();
            }
        }


        /// <summary>
        /// Defaults to "#". A self-service Payer goes to ViewPayer and a TaxAgent to ViewAgent,
        /// with the Base64-encoded reference number followed by "1"; those pages read the "1" back
        /// as request value 2 for IsUserProfile. Any other self-service type keeps "#". Other users
        /// get the configured profile URL with "/1" appended.
        /// </summary>
        protected string ProfileUrl
        {
            get
            {
                var userSettings = GetUserSettings;
                var url = "#";

                if (userSettings.IsSelfServiceUser)
                {
                    if (userSettings.UserType == Core.Domain.UserType.Payer)
                        url = ResolveUrl($"{PageRedirectionUrl.ViewPayer}/{userSettings.ReferenceNumber.ToBase64String()}/1");
                    else if (userSettings.UserType == Core.Domain.UserType.TaxAgent)
                        url = ResolveUrl($"{PageRedirectionUrl.ViewAgent}/{userSettings.ReferenceNumber.ToBase64String()}/1");
                }
                else
                {
                    url = ResolveUrl($"{CyveNoConfigs.ProfileUrl}/1");
                }

                return url;
            }
        }

        /// <summary>
        /// Read from Global.Configs on every access; nothing is stored on the page.
        /// </summary>
        protected string PaymentOnlineUrl
        {
            get
            {
                var url = Global.Configs.PaymentOnlineUrl;
                return url;
            }
        }

        protected string PaymentNormalizationUrl
        {
            get
            {
                var url = Global.Configs.PaymentNormalizationUrl;
                return url;
            }
        }




        /// <summary>
        /// Builds a new list of four fixed labels, each with a count of zero, on every access.
        /// </summary>
        protected List<NameValue<int>> GetPendingItems => new List<NameValue<int>>()
        {
            new NameValue<int>("Assessments", 0),
            new NameValue<int>("TCC", 0),
            new NameValue<int>("Annual Returns", 0),
            new NameValue<int>("Monthly Returns", 0),
        };


        /// <summary>
        /// Produces one row for each notification returned for the current user. The label and
        /// target page come from GetNotificationTypeName and the count from RecordCount, and rows
        /// with the same label are not merged. For example, an AnnualReturnSubmittedForApproval
        /// item with RecordCount 3 becomes Name "Annual Returns", Value 3 and the resolved
        /// ViewAnnualReturnsApproval URL.
        /// </summary>
        private List<PendingTaskSummaryViewModel> LoadPendingTaskSummary()
        {
            var items = _entityManager.GetPendingNotification(GetUserSettings.UserId);
            if (items.Any())
            {
                return items
                    .Select(x => new {x, nameValue = GetNotificationTypeName(x.NotificationType) })
                    .Select(c => new PendingTaskSummaryViewModel()
                    {
                        Name = c.nameValue.Name,
                        Value = c.x.RecordCount,
                        Url = ResolveUrl(c.nameValue.Value)
                    })
                    .ToList()
                    ;
            }

            // Returns an empty list, never null, so the caller can call Any() directly.
            return new List<PendingTaskSummaryViewModel>();
        }

        /// <summary>
        /// Each pair of cases shares one label, and the ternary sends the first type of the pair to
        /// the first URL and the other type to the second. For example,
        /// AssessmentSubmittedForAhParValidation gives "Assessments" with ApproveAssessments. A
        /// type outside the switch returns the NameValue with neither Name nor Value assigned.
        /// </summary>
        private NameValue GetNotificationTypeName(Core.Domain.TssNotificationTypeEnum typeEnum)
        {
            var retVal = new NameValue();

            switch (typeEnum)
            {
                case TssNotificationTypeEnum.AssessmentSubmittedForArmdValidation:
                case TssNotificationTypeEnum.AssessmentSubmittedForAhParValidation:
                    retVal.Name = "Assessments";
                    retVal.Value = typeEnum == TssNotificationTypeEnum.AssessmentSubmittedForArmdValidation ?
                        PageRedirectionUrl.ValidateAssessments : PageRedirectionUrl.ApproveAssessments;
                    break;
                case TssNotificationTypeEnum.AssessmentSubmittedForAgencyObjectionArmdValidation:
                case TssNotificationTypeEnum.AssessmentSubmittedForAgencyObjectionAhParValidation:
                    retVal.Name = "Assessments Objection";
                    retVal.Value = typeEnum == TssNotificationTypeEnum.AssessmentSubmittedForAgencyObjectionArmdValidation ?
                        PageRedirectionUrl.ValidateAssessments : PageRedirectionUrl.ApproveAssessments;
                    break;
                case TssNotificationTypeEnum.AnnualReturnSubmittedForValidation:
                case TssNotificationTypeEnum.AnnualReturnSubmittedForApproval:
                    retVal.Name = "Annual Returns";
                    retVal.Value = typeEnum == TssNotificationTypeEnum.AnnualReturnSubmittedForValidation ?
                        PageRedirectionUrl.ViewAnnualReturnsValidation : PageRedirectionUrl.ViewAnnualReturnsApproval;
                    break;
                case TssNotificationTypeEnum.MonthlyReturnSubmittedForValidation:
                case TssNotificationTypeEnum.MonthlyReturnSubmittedForApproval:
                    retVal.Name = "Monthly Returns";
                    retVal.Value = typeEnum == TssNotificationTypeEnum.MonthlyReturnSubmittedForValidation ?
                        PageRedirectionUrl.ViewMonthlyReturnsValidation : PageRedirectionUrl.ViewMonthlyReturnsApproval;
                    break;
                case TssNotificationTypeEnum.TccSubmittedForValidation:
                case TssNotificationTypeEnum.TccSubmittedForApproval:
                    retVal.Name = "TCCs";
                    retVal.Value = typeEnum == TssNotificationTypeEnum.TccSubmittedForValidation ?
                        PageRedirectionUrl.ValidateTccApplication : PageRedirectionUrl.TaxClearanceCertificateApproval;
                    break;
                default:
                    break;
            }

            return retVal;
        }
    }
}
