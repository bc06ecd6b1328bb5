using DevExtreme.AspNet.Data;
using System;
using System.Data.Entity;
using System.Linq;
using System.Net.Http;
using System.Web.Http;
using System.Web.Http.Cors;
using System.Web.Http.Results;
using CyveNo.Models;

namespace CyveNo.Controllers
{
    [RoutePrefix("api/external/registration")]
    public class RegistrationExternalController : BaseController
    {
        /// <summary>
        /// PROXY ENDPOINT FOR GETTING BASIC INFORMATION OF COMPANIES AND INDIVIDUALS IN THE TAXPAYER BASE BACK INTO THE CQMS
        /// </summary>
        /// <param name="loadOptions"></param>
        /// <param name="payerType"></param>
        /// <returns></returns>
        [EnableCors(origins: "*", headers: "*", methods: "*")]
        [Route("payerList")]
        [HttpGet, HttpOptions]
        public IHttpActionResult GetPayerList(DataSourceLoadOptions loadOptions, int payerType)
        {
            bool isParamValid = this.ValidateMerchant();
            if (!isParamValid)
            {
                return BadRequest("Invalid parameters");
            }

            loadOptions.PrimaryKey = new[] { "TaxPayerReferenceNumber" };
            var source = _entityManager.GetTaxPayerBasicInfo(payerType);

            var newLoadResult = DataSourceLoader.Load(source, loadOptions);

            return Ok(newLoadResult);
        }

        /// <summary>
        /// PROXY ENDPOINT FOR GETTING BASIC INFORMATION OF TAX AGENTS
        /// </summary>
        /// <param name="loadOptions"></param>
        /// <param name="search"></param>
        /// <returns></returns>
        [EnableCors(origins: "*", headers: "*", methods: "*")]
        [Route("agentList")]
        [HttpGet, HttpOptions]
        public IHttpActionResult GetAgentList(DataSourceLoadOptions loadOptions = null, string search = null)
        {
            bool isParamValid = this.ValidateMerchant();
            if (!isParamValid)
            {
                return BadRequest("Invalid parameters");
            }
            var source = _entityManager.GetTaxAgentBasicInfo().AsNoTracking();
            if (!string.IsNullOrWhiteSpace(search))
            {
                source = source.Where(x => x.TaxAgentName.Contains(search) || x.TaxAgentReferenceNumber.Contains(search));
            }
            var hasServerSidePagingParams = loadOptions != null && Request.GetQueryNameValuePairs().Any(x => x.Key.Contains("skip") || x.Key.Contains("take") || x.Key.Contains("filter") || x.Key.Contains("sort"));

            if (hasServerSidePagingParams)
            {
                loadOptions.PrimaryKey = new[] { "TaxAgentReferenceNumber" };
                loadOptions.PaginateViaPrimaryKey = true;
                var newLoadResult = DataSourceLoader.Load(source, loadOptions);

                return Ok(newLoadResult);
            }
            else
            {
                var result = source.ToList();
                return Ok(new { data = result, count = result.Count() });
            }


        }
    }
    /// <summary>
    /// Holds Data Needed for Pulling From Registration Host
    /// </summary>
    public class RegistrationPullDto
    {
        /// <summary>
        /// Unique TAx Identification number of the registered taxpayer on TaxStream
        /// </summary>
        public string Utin { get; set; }

        public string MerchantCode { get; set; }
    }
}
