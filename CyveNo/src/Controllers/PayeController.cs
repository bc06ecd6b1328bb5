/*
 * Accepts tax return uploads for a merchant resolved through ValidateMerchant and hands them to
 * that merchant's EntityManager. For the self-service annual returns, the agent, tax year and user
 * details for the whole batch come from the first item. The agent is registered locally first,
 * with its data fetched from the registration service when it is not already known. The rows are
 * then stored and a Hangfire job is queued to process the stored result. Monthly deduction uploads
 * and annual remittance uploads each go straight to a single EntityManager processing call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.Http;
using DevExtreme.AspNet.Data;
using Hangfire;
using CyveNo.Core.Domain;
using CyveNo.Core.Domain.Dto;
using CyveNo.Core.Logging;
using CyveNo.Data.Entity;
using CyveNo.Models;
using CyveNo.Service;
using CyveNo.Service.Organisation;

namespace CyveNo.Controllers
{
    [RoutePrefix("api/paye")]
    public class PayeController : BaseController
    {
        [HttpPost]
        [Route("returns/processAnnualReturnsUploadFromSelfService")]
        public IHttpActionResult ProcessAnnualReturnsUploadFromSelfService([FromBody]List<AnnualReturnsSelfServiceTempDto> annualReturns)
        {
            // An empty or missing list is rejected and logged before any merchant lookup happens.
            if (annualReturns == null || annualReturns.Count == 0)
            {
                CyveNoLog.Log.Info("No parameter found from self service annual returns");
                return BadRequest("No parameter found from self service annual returns");
            }

            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            // The count check above guarantees this item exists; its fields stand for the entire
            // upload.
            var singleannualReturns = annualReturns.FirstOrDefault();

            var responseOnly = new AnnualReturnsSelfServiceTempDto
            {
                TaxAgentUtin = singleannualReturns.TaxAgentUtin
            };

            var agents = singleannualReturns.TaxAgentUtin.ToList();

            var exists = _entityManager.TaxAgentSelfServiceExist(singleannualReturns.TaxAgentUtin);

            // If agent registration fails, the action stops before any return rows are written.
            // The error text starts with the service's status message, followed by the agent UTIN.
            var payerLocalization = HandlePayerLocalization(singleannualReturns.TaxAgentUtin, singleannualReturns.UserFirstName, singleannualReturns.UserLastName,
                singleannualReturns.UserEmail);

            if (!payerLocalization.Status)
            {
                return BadRequest($"{payerLocalization.StatusMessage}Unable to retrieve agent - {singleannualReturns.TaxAgentUtin} information from registration service");
            }
            // The reference number, tax year (converted to int here), creator and registration
            // mode all come from the first item. They apply to every row in the list.
            var response = _entityManager.InsertAnnualReturnsSelfServiceTemp(annualReturns, singleannualReturns.TaxAgentReferenceNumber, Convert.ToInt32(singleannualReturns.TaxYear), singleannualReturns.CreatedBy, singleannualReturns.RegMode);

            // Hangfire serializes the expression and runs it later, outside this request. The
            // merchant code passed to the job is taken from the first uploaded item, and the job's
            // input is the ResponseObject of the insert above.
            BackgroundJob.Enqueue<AnnualTaxReturnService>(x => x.Run(singleannualReturns.MerchantCode, response.ResponseObject));

            CyveNoLog.Log.Debug(response);
            return Ok(response);
        }

        /// <summary>
        /// Returns Status true right away when the first local lookup result carries a non-blank
        /// TaxAgentUtin. Otherwise it fetches the agent from the registration service and keeps
        /// only responses whose Status is true. If none remain, it returns Status false with the
        /// first response's message or a default one. If some remain, they are registered or
        /// updated, with "First Last&lt;email&gt;" recorded as the acting user.
        /// </summary>
        private CyveNoResponse HandlePayerLocalization(string agentUtin, string userFirstName, string userLastName, string userEmail)
        {
            var agentLists = new List<string>
            {
                agentUtin
            };

            var finalResponse = new CyveNoResponse { Status = true };
            var exists = _entityManager.TaxAgentExist(agentLists);

            if (exists.FirstOrDefault()?.ResponseObject != null &&
                !string.IsNullOrWhiteSpace(exists.FirstOrDefault()?.ResponseObject.TaxAgentUtin))
                return finalResponse;

            var taxAgentResponse = new CyveNoServiceManager().GetAgentRegistrationData(_merchantCode, agentLists, false);
            var data = taxAgentResponse.Where(x => x.Status).Select(x => x.ResponseObject).ToList();

            if (!data.Any())
            {
                finalResponse.Status = false;
                finalResponse.StatusMessage = taxAgentResponse.FirstOrDefault()?.StatusMessage ?? "Unable to retrieve agent information";
                return finalResponse;
            }

            finalResponse = _entityManager.RegisterOrUpdateTaxAgents(data, $"{userFirstName} {userLastName}<{userEmail}>");

            return finalResponse;
        }

        /// <summary>
        /// The null check comes before merchant validation, so an empty body returns 400 without
        /// any domain or header lookup. The whole response wrapper is returned to the caller.
        /// </summary>
        [HttpPost]
        [Route("returns/monthlyDeductions")]
        public IHttpActionResult ManageMonthlyDeductionUpload([FromBody]TaxAgentMonthlyDeductionMasterDto input)
        {
            if (input == null)
            {
                return BadRequest("No parameter found!");
            }

            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            var response = _entityManager.ProcessMonthlyDeductionUpload(input);
            CyveNoLog.Log.Debug(response);
            return Ok(response);
        }

        /// <summary>
        /// Follows the same order as the monthly deductions action: null input check, then merchant
        /// validation, then a single processing call whose full response is logged and returned.
        /// </summary>
        [HttpPost]
        [Route("returns/annualRemittances")]
        public IHttpActionResult ManageAnnualRemittanceUpload([FromBody]TaxAgentAnnualRemittanceMasterDto input)
        {
            if (input == null)
            {
                return BadRequest("No parameter found!");
            }

            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            var response = _entityManager.ProcessAnnualRemittanceUpload(input);
            CyveNoLog.Log.Debug(response);
            return Ok(response);
        }

    }



}
