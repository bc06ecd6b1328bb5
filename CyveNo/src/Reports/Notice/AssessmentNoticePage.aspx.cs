/*
 * Shows an assessment notice in a Telerik HTML5 report viewer for the self-service base page, and
 * only on the first load. ValidateRequest checks that the payer reference number and transaction
 * id from the query string match an existing assessment. It shows the viewer placeholder only
 * then, and otherwise shows a message. LoadReport passes _merchantCode and the transaction id to
 * the report.
 */
using System;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using GalriNo.Extensions;
using Telerik.ReportViewer.Html5.WebForms;
using CyveNo.ReportLibrary.TaxReturns;
using CyveNo.Utils;

namespace CyveNo.Reports.Notice
{
    public partial class AssessmentNoticePage : CyveNo.Web.BasePageSelfService
    {
        protected HtmlLink commonCss;

        protected HtmlLink skinCss;

        protected HtmlForm form1;

        protected PlaceHolder phReportViewer;

        protected Telerik.ReportViewer.Html5.WebForms.ReportViewer reportViewer1;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // The viewer stays hidden unless validation succeeds, because ValidateRequest sets
                // its visibility from the lookup result.
                phReportViewer.Visible = false;

                if (ValidateRequest())
                    LoadReport();
            }
        }

        protected string GetPayerReferenceNumber { get { return Request.GetQueryStringValue<string>(1); } }

        protected Guid GetTransactionId { get { return Request.GetQueryStringValue<Guid>(2); } }

        protected bool ValidateRequest()
        {
            var referenceNumber = GetPayerReferenceNumber;
            var transactionId = GetTransactionId;

            var resp = false;

            // A blank reference or an empty Guid fails before any lookup. It gives the same
            // message as an unknown pair.
            if (referenceNumber.IsNotNullOrWhiteSpace() && transactionId != Guid.Empty)
            {
                phReportViewer.Visible = resp = _entityManager.IsPayerAssessmentExist(referenceNumber, transactionId);

                if (!resp)
                    this.ShowMessage("Unknown transaction reference. Please try again", false);
            }
            else
                this.ShowMessage("Unknown transaction reference. Please try again", false);


            return resp;
        }

        private void LoadReport()
        {
            var report = new ReportSource();
            report.IdentifierType = IdentifierType.TypeReportSource;
            report.Identifier = typeof(CyveNo.ReportLibrary.TaxReturns.AssessmentNotice).AssemblyQualifiedName;
            // The merchant code here comes from _merchantCode, not from the user settings.
            report.Parameters.Add("ParamMerchantCode", _merchantCode);
            report.Parameters.Add("ParamTransactionId", GetTransactionId);

            reportViewer1.TemplateUrl = ResolveUrl("~/dist/ReportViewer/templates/telerikReportViewerTemplate-FA.html");
            reportViewer1.ReportSource = report;
        }
    }
}
