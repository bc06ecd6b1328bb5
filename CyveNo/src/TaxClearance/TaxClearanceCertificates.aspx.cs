/*
 * Gives the script the TCC PDF link: the merchant's payer portal base URL, forced to end in '/',
 * followed by the PDF path.
 */
using System;
using CyveNo.Core.Domain;
using GalriNo.Extensions;

namespace CyveNo.TaxClearance
{
    public class TaxClearanceCertificates : TaxClearancePage
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            ScriptVars.Add("purl", _entityManager.GetMerchantLocalSettingValue(MerchantLocalSettingEnum.PayerPortalBaseUrl).EnsureEndsWith('/')
                                   + Core.PageRedirectionUrl.GetTccInPdfFormat);
        }
    }
}
