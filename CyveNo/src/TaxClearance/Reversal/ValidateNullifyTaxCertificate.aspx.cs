/*
 * Binds the TccReversal control on the first load only. On every load, including postbacks, it
 * gives page script a "vurl" that points at the approve or the validate nullify URL, chosen by the
 * first query string value.
 */
using System;
using GalriNo.Extensions;
using GalriNo.Web.Utilities;
using CyveNo.Core;
using CyveNo.Utils;

namespace CyveNo.TaxClearance.Reversal
{
    public partial class ValidateNullifyTaxCertificate : CyveNo.Web.BasePage
    {
        protected TccReversal TccReversal;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                TccReversal.DataBind();
            }
            ScriptVars.Add("vurl", MiWebHelper.ResolveServerUrl(IsApproval ? PageRedirectionUrl.ApproveNullifyTcc : PageRedirectionUrl.ValidateNullifyTcc));
        }
        protected bool IsApproval
        {
            get
            {
                var ident = Request.GetQueryStringValue<string>(1);
                if (ident.IsNullOrWhiteSpace()) return false;

                // Only "APPROVE", in any letter case, selects approval. Blank or other values fall
                // back to validation.
                return ident.ToUpper() == "APPROVE";
            }
        }
    }
}
