/*
 * Exposes the collection endpoints. The payments POST accepts a payment notification that names
 * its own merchant, checks that merchant, and has a merchant-scoped EntityManager insert or update
 * the payments. The utin GET instead resolves the merchant through ValidateMerchant and fetches
 * normalised payment rows for an individual or a non-individual reference. DevExtreme's
 * DataSourceLoader then applies the client's paging, sorting and filtering options to those rows.
 */
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web.Http;
using DevExtreme.AspNet.Data;
using CyveNo.Core.Domain;
using CyveNo.Core.Domain.Dto;
using CyveNo.Core.Logging;
using CyveNo.Data.Entity;
using CyveNo.Models;

namespace CyveNo.Controllers
{
    [RoutePrefix("api/collection")]
    public class CollectionController : BaseController
    {
        [Route("payments")]
        [HttpPost]
        public async Task<IHttpActionResult> GetCollectionRecords([FromBody]PaymentNotificationRequest paymentNotificationRequest)
        {
            // When model binding gives null, the raw body is read as a string and deserialized
            // with Json.NET. If the result is still null, the action returns 400.
            if (paymentNotificationRequest == null)
            {
                paymentNotificationRequest = JsonConvert.DeserializeObject<PaymentNotificationRequest>(Request.Content.ReadAsStringAsync().Result);
            }
            CyveNoLog.Log.Debug(paymentNotificationRequest);

            if (paymentNotificationRequest == null)
            {
                return BadRequest("No parameter found!");
            }

            // The merchant comes from the payload rather than from the domain or header, so
            // ValidateMerchant is bypassed, and unknown codes get 401.
            var merchantCode = paymentNotificationRequest.MerchantCode;

            var merchantValid = EntityManager.IsMerchantValid(merchantCode);

            if (!merchantValid)
            {
                return Content(System.Net.HttpStatusCode.Unauthorized, "Unknown Merchant");
            }

            // Assigning the base fields lets the base Dispose release this manager.
            _merchantCode = merchantCode;
            _entityManager = new EntityManager(merchantCode);

            var response = await _entityManager.InsertAndUpdatePaymentsAsync(paymentNotificationRequest);

            // Only ResponseObject is returned to the caller, not the surrounding response wrapper.
            return Ok(response.ResponseObject);
        }

        [HttpGet]
        [Route("payments/utin")]
        public IHttpActionResult GetCollectionByUtin(DataSourceLoadOptions loadOptions, bool isIndividual, string referenceNumber)
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            var data = _entityManager.GetCollectionPaymentNormalisation(isIndividual, referenceNumber);
            // Tells DataSourceLoader that PaymentId identifies each row when it shapes the query.
            loadOptions.PrimaryKey = new[] { "PaymentId" };
            var loadResult = DataSourceLoader.Load<PaymentNormDto>(data, loadOptions);
            return Ok(loadResult);
        }
    }
}
