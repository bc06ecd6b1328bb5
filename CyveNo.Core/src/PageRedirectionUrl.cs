/*
 * Holds the app's navigation targets and back-end service endpoints as string values. Page routes
 * and service roots start with "~/" so they can be mapped against the site root or, through
 * ResolveServerUrlFromBaseUrl, against a server's base URL. The invoice API methods carry no tilde
 * and mostly end in a query key waiting for a value. Routes are grouped by feature: accounts,
 * errors, confirmations, registration, returns, assessments, objections, tax clearance and
 * reports.
 */
namespace CyveNo.Core
{
    public class PageRedirectionUrl
    {
        /// <summary>
        /// Account pages come first; Home is just "~/", the site root itself.
        /// </summary>
        public static string Login = "~/Account/Login";
        public static string LogOut = "~/Account/LogOut";
        public static string Home = "~/";
        public static string ForgotPassword = "~/Account/ForgotPassword";
        public static string PasswordReset = "~/Account/PasswordReset";
        public static string ChangePassword = "~/Account/ChangePassword";
        public static string ActivateAccount = "~/Account/AccountActivation";
        /// <summary>
        /// Each service root begins with "~", so ResolveServerUrlFromBaseUrl can swap that tilde
        /// for a server's BaseUrl; "~/api/account" becomes BaseUrl followed by "/api/account".
        /// </summary>
        public static string RegistrationServiceUrl = "~/api/registration";
        public static string NormalisationServiceUrl = "~/norm";
        public static string AssessmentServiceUrl = "~/api/assessment";
        public static string TaxClearanceServiceUrl = "~/api/tcc";
        public static string TelReportServiceUrl = "~/api/reports";
        public static string CollectionServiceUrl = "~/api/collection";
        public static string AccountServiceUrl = "~/api/account";
        /// <summary>
        /// These API methods have no leading tilde or slash, so they must be joined to a base
        /// ending in "/"; those ending in "=" expect the caller to append the parameter value, such
        /// as an assessment number after "assessmentNo=".
        /// </summary>
        public static string AssessmentRepoServiceMethod = "api/v1/Invoice/int/generate-cyveno-assessment-notice?assessmentNo=";
        public static string AssessmentRepoServiceEncodedMethod = "api/v1/Invoice/int/generate-cyveno-assessment-notice?&A0dTUM4S=";
        public static string SendAssessmentToRecipentMailMethod = "api/v1/Invoice/int/send-cyveno-assessment-notice?payerIdentifier=";
        public static string ViesAssessmentSummaryMethod = "api/v1/Invoice/int/generate-cyveno-assessment-summary-notice?payerutin=";
        /// <summary>
        /// Unlike the other invoice methods this one has no query string, so nothing is appended to
        /// it.
        /// </summary>
        public static string generateInvoiceNoMethod = "api/v1/Invoice/generatePaymentCode";
        public static string ViewTccWithBarcode = "api/v1/Invoice/int/view-tcc-certificate?&P0dTUM4S=";
        public static string GetTccInPdfFormat = "api/v1/Invoice/int/view-tcc-certificate?tccNo=";
        /// <summary>
        /// Error pages are named by HTTP status code, and Information sits under the same Error
        /// path.
        /// </summary>
        public static string Error403 = "~/Error/403";
        public static string Error404 = "~/Error/404";
        public static string Error500 = "~/Error/500";
        public static string Information = "~/Error/Information";
        /// <summary>
        /// Confirmation pages shown after registration, after individual returns and after
        /// organisation returns.
        /// </summary>
        public static string RegistrationConfirmationPage = "~/Registration/Confirmation";
        public static string IncomeTaxReturnsConfirmationPage = "~/TaxReturns/Individual/Confirmation";
        public static string OrganisationConfirmationPage = "~/TaxReturns/Confirmation";

        public static string Dashboard = "~/Home/Dashboard";

        //URLs for User registration
        public static string ViewPayers = "~/Registration/Payers";
        /// <summary>
        /// Payer and agent routes mirror each other; the PopUp variants live under
        /// RegistrationRedirect, apart from the full pages.
        /// </summary>
        public static string NewPayer = "~/Registration/Payer/New";
        public static string ViewPayer = "~/Registration/Payer/ViewPayer";
        public static string NewPayerPopUp = "~/Registration/RegistrationRedirect/Payer/New";
        public static string EditPayerPopUp = "~/Registration/RegistrationRedirect/Payer/Edit";

        //URLs for Agent registration
        public static string ViewAgents = "~/Registration/Agents";
        public static string NewAgent = "~/Registration/Agent/New";
        public static string ViewAgent = "~/Registration/Agent/ViewAgent";
        public static string NewAgentPopUp = "~/Registration/RegistrationRedirect/Agent/New";
        public static string EditAgentPopUp = "~/Registration/RegistrationRedirect/Agent/Edit";

        //URLs for Taxes
        public static string NewAnnualReturns = "~/TaxReturns/Organisation/Annual/New";
        public static string ViewAnnualReturns = "~/TaxReturns/Organisation/Annual/View";
        public static string AnnualReturns = "~/TaxReturns/Organisation/Annual/AnnualReturns";
        /// <summary>
        /// Approve is a sub-path of Validate, a pattern repeated for monthly returns, assessments
        /// and objections.
        /// </summary>
        public static string ViewAnnualReturnsApproval = "~/TaxReturns/Organisation/Annual/Validate/Approve";
        public static string ViewAnnualReturnsValidation = "~/TaxReturns/Organisation/Annual/Validate";
        public static string ViewAnnualReturnsValidationDetails = "~/TaxReturns/Organisation/Annual/ValidateDetails";


        public static string NewMonthlyReturns = "~/TaxReturns/Organisation/Monthly/New";
        public static string ViewMonthlyReturns = "~/TaxReturns/Organisation/Monthly/View";
        public static string MonthlyReturns = "~/TaxReturns/Organisation/Monthly/MonthlyReturns";
        public static string ViewMonthlyReturnsApproval = "~/TaxReturns/Organisation/Monthly/Validate/Approve";
        public static string ViewMonthlyReturnsValidation = "~/TaxReturns/Organisation/Monthly/Validate";
        public static string ViewMonthlyReturnsValidationDetails = "~/TaxReturns/Organisation/Monthly/ValidateDetails";

        /// <summary>
        /// Individual returns sit under TaxReturns/Individual rather than under Organisation.
        /// </summary>
        public static string ViewIndTaxReturns = "~/TaxReturns/Individual/IncomeTaxReturns";
        public static string NewIndTaxReturn = "~/TaxReturns/Individual/NewReturns";
        public static string ViewIndTaxReturn = "~/TaxReturns/Individual/View";

        public static string ValidateAssessments = "~/Assessments/Validate";
        public static string ApproveAssessments = "~/Assessments/Validate/Approve";
        public static string ViewAssessments = "~/Assessments/View";

        /// <summary>
        /// Objection routes nest under Assessments/Objection, with the same New, View, Validate and
        /// Approve pattern.
        /// </summary>
        public static string FileObjection = "~/Assessments/Objection/New";
        public static string ViewObjection = "~/Assessments/Objection/View";
        public static string ValidateAssessmentObjection = "~/Assessments/Objection/Validate";
        public static string ApproveAssessmentObjection = "~/Assessments/Objection/Validate/Approve";
        public static string ValidateAssessmentObjectionDetails = "~/Assessments/Objection/ValidateDetails";
        public static string ApproveAssessmentObjectionDetails = "~/Assessments/Objection/ValidateDetails";
        /// <summary>
        /// This assessment details page ends in ValidateDetailsNew, not the ValidateDetails form
        /// used by the other groups.
        /// </summary>
        public static string ValidateAssessmentDetails = "~/Assessments/ValidateDetailsNew";

        /// <summary>
        /// ManageTcc is the TaxClearance root; the other tax clearance pages hang off it.
        /// </summary>
        public static string ManageTcc = "~/TaxClearance";
        public static string TccApplication = "~/TaxClearance/TaxClearanceApplication";
        public static string ValidateTccApplication = "~/TaxClearance/ValidateTaxClearance";
        public static string ValidateTccApplicationDetails = "~/TaxClearance/ValidateDetails";
        public static string ViewTaxClearanceCertificates = "~/TaxClearance/TaxClearanceCertificates";
        public static string TaxClearanceCertificateApproval = "~/TaxClearance/ApproveTaxClearanceCertificate";
        public static string TccViewer = "~/TaxClearance/TccViewer";
        public static string PrintTccViewer = "~/TaxClearance/PrintTccViewer";
        /// <summary>
        /// Unlike the surrounding public static fields, which any code can reassign, this read-only
        /// property returns the same literal on every call.
        /// </summary>
        public static string CertificateViewer
        {
            get
            {
               return  "~/TaxClearance/Certificates";
            }
        }

        /// <summary>
        /// Nullify routes sit under TaxClearance/Reversal; validate and approve share the
        /// NullifyTaxCertificateView path and differ only in their last segment.
        /// </summary>
        public static string NullifyTcc = "~/TaxClearance/Reversal/NullifyTaxCertificate";
        public static string ValidateNullifyTcc = "~/TaxClearance/Reversal/NullifyTaxCertificateView/Validate";
        public static string ApproveNullifyTcc = "~/TaxClearance/Reversal/NullifyTaxCertificateView/Approve";
        public static string ValidateNullifyTccDetails = "~/TaxClearance/Reversal/ValidateNullifyTaxCertificate";

        /// <summary>
        /// The assessment notice has both a Notice route and a separate NoticePage route, and tax
        /// history is split into self-employed and employed payers.
        /// </summary>
        public static string ReportTaxReturnsNotice = "~/Reports/Notice/AssessmentNotice";
        public static string TaxHistorySelfEmployed = "~/Reports/Tax/History/PayerSelfEmployed";
        public static string TaxHistoryEmployed = "~/Reports/Tax/History/PayerEmployed";
        public static string ReportTaxReturnsNoticePage = "~/Reports/Notice/AssessmentNoticePage";
    }
}
