/*
 * Resolves which merchant a request belongs to and opens that merchant's EntityManager for the
 * derived API controllers. The merchant code is looked up from the request's domain name, and a
 * request header is used when that lookup finds nothing. ValidateMerchant must run before an
 * action reads _entityManager, because the field stays null until validation succeeds. Dispose
 * then releases the manager together with the controller.
 */
using GalriNo.Domain;
using GalriNo.Extensions;
using GalriNo.Web.Utilities;
using GalriNo.WebApi.Extensions;
using System.Net.Http;
using System.Web;
using System.Web.Http;
using CyveNo.Core.Domain;
using CyveNo.Core.Logging;
using CyveNo.Data.Entity;
using CyveNo.Service;

namespace CyveNo.Controllers
{
    public class BaseController : ApiController
    {
        /// <summary>
        /// Merchant code for the current request, set by ValidateMerchant or assigned directly by a
        /// derived action.
        /// </summary>
        protected string _merchantCode;
        /// <summary>
        /// Owned by the controller and disposed in Dispose; null until a non-blank merchant code
        /// passes IsMerchantValid.
        /// </summary>
        protected EntityManager _entityManager;
        protected ServiceUserInfo serviceUserInfo;

        protected BaseController()
        {

        }


        /// <summary>
        /// Recomputed on every read from HttpContext.Current, so it needs a live ASP.NET request
        /// context.
        /// </summary>
        protected string GetMerchantCodeFromContext
        {
            get
            {
                var domainName = MiWebHelper.GetDomainNameFromRequest(HttpContext.Current.Request);
                string merchantCodeFromContext;


                merchantCodeFromContext = EntityManager.GetMerchantCode(domainName);

                return merchantCodeFromContext;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The null-conditional call covers actions that never created a manager, for
                // example when validation failed.
                _entityManager?.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns null when the key is absent, and otherwise the value passed through
        /// ToStringOrDefault.
        /// </summary>
        protected string GetRequestProperties(string key)
        {
            if (Request.Properties.ContainsKey(key))
            {
                return Request.Properties[key].ToStringOrDefault();
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// A domain-based code takes priority, and the "Tss-Merchant" header is read only when that
        /// lookup gives null or whitespace; this fallback is logged as a warning. The result is
        /// true only when the chosen code is non-blank and a manager exists, so a header code
        /// rejected by IsMerchantValid yields false.
        /// </summary>
        protected bool ValidateMerchant()
        {
            _merchantCode = GetMerchantCodeFromContext;

            if (_merchantCode.IsNullOrWhiteSpace())
            {
                _merchantCode = Request.GetHeaderValue<string>("Tss-Merchant");
                CyveNoLog.Log.WarnFormat("Unknown URL: {url} for Merchant::{merchantCode}", Request.RequestUri, _merchantCode);
            }

            if (_merchantCode.IsNotNullOrWhiteSpace() && EntityManager.IsMerchantValid(_merchantCode))
            {
                _entityManager = new EntityManager(_merchantCode);
            }

            return _merchantCode.IsNotNullOrWhiteSpace() && _entityManager != null;
        }

        /// <summary>
        /// Reads the "Tss-SerUI" entry through GetCustomType on each access.
        /// </summary>
        protected ServiceUserInfo GetServiceUserInfo
        {
            get
            {
                return Request.GetCustomType<ServiceUserInfo>("Tss-SerUI");
            }
        }
    }
}
