/*
 * Shows the payer named by query-string value 1 for TCC validation, using an empty view model when
 * none is found. It passes the validation URL, that reference and the long at value 2 to the
 * script.
 */
using System;
using CyveNo.Core.Domain.ViewModel;
using CyveNo.Utils;

namespace CyveNo.TaxClearance
{
    public class ValidateDetails : TaxClearancePage
    {
        protected TaxPayerViewModel Payer { get; private set; }

        protected void Page_Load(object sender, EventArgs e)
        {
            var payerReferenceNumber = Request.GetQueryStringValue<string>(1);
            Payer = _entityManager.GetPayer(payerReferenceNumber) ?? new TaxPayerViewModel();

            ScriptVars.Add("vurl", ResolveUrl(Core.PageRedirectionUrl.ValidateTccApplication));
            ScriptVars.Add("pf", payerReferenceNumber);
            ScriptVars.Add("aid", Request.GetQueryStringValue<long>(2));
        }
    }
}
