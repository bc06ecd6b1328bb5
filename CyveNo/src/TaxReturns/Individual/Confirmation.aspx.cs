/*
 * Shows a confirmation page for an individual tax return. It takes a payer reference number and a
 * transaction id from the query string and combines them into the notice report URL that the
 * page's markup uses for printing.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CyveNo.Core;
using CyveNo.Utils;
using CyveNo.Web;
using Telerik.Reporting.Services.WebApi;

namespace CyveNo.TaxReturns.Individual
{
    public class Confirmation : BasePage
    {
        protected void Page_Load(object sender, EventArgs e) { }
        protected string GetPayerReferenceNumber
        {
            get
            {
                return Request.GetQueryStringValue<string>(1);
            }
        }

        protected Guid GetTransactionId
        {
            get
            {
                return Request.GetQueryStringValue<Guid>(2);
            }
        }
        /// <summary>
        /// The cast means a master page of any other type throws InvalidCastException here.
        /// </summary>
        public new Site Master
        {
            get { return (Site)base.Master; }
        }

        protected string ActionUrl
        {
            get
            {
                // For example, reference R1 and transaction id G give
                // "{ReportTaxReturnsNotice}/R1/G" before ResolveUrl turns it into a client URL.
                return ResolveUrl(string.Format("{0}/{1}/{2}", PageRedirectionUrl.ReportTaxReturnsNotice, GetPayerReferenceNumber, GetTransactionId));
            }
        }

        protected bool ShowPrint
        {
            get
            {
                return !string.IsNullOrWhiteSpace(ActionUrl);
            }
        }
    }
}
