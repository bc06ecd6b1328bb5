/*
 * Serves an HTTP API under api/tcc for tax clearance certificates (TCCs): eligibility checks,
 * applications, validation, approval, reversal, lookups and emailing. Nearly every action first
 * calls ValidateMerchant and returns 400 when it fails. Many actions then load the caller into the
 * serviceUserInfo field and pass it to _entityManager, which does the actual work. List endpoints
 * hand the manager's result to DevExtreme's DataSourceLoader with a primary key, so the client's
 * paging, sorting and filtering are applied on the server. Email and approval actions do not send
 * anything themselves: they enqueue Hangfire jobs on TaxCertificateService or
 * AssessmentPusherService and reply at once. Web API creates a controller per request, so
 * serviceUserInfo is per-request state, and it must be assigned before it is checked or passed on.
 */
using System.Web.Http;
using DevExtreme.AspNet.Data;
using GalriNo.Domain;
using GalriNo.Extensions;
using GalriNo.IO.Extensions;
using GalriNo.Utilities;
using GalriNo.WebApi.Extensions;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http.Cors;
using Hangfire;
using GalriNo.Web.Utilities;
using CyveNo.Attributes;
using CyveNo.Extensions;
using CyveNo.Core;
using CyveNo.Core.Domain;
using CyveNo.Core.Domain.Dto;
using CyveNo.Core.Domain.ViewModel;
using CyveNo.Core.Logging;
using CyveNo.Core.Utilities;
using CyveNo.Models;
using CyveNo.Service.Assessments;
using CyveNo.Service.Tcc;

namespace CyveNo.Controllers
{
    /// <summary>
    /// Every Route below is relative to this prefix. A template that itself starts with "api/"
    /// therefore ends up nested, for example api/tcc/api/DownladTccInformation/.
    /// </summary>
    [RoutePrefix("api/tcc")]
    public class TaxClearanceController : BaseController
    {
        /// <summary>
        /// Lets cross-origin callers from any origin, with any header and method, reach this
        /// action. Actions without this attribute get no CORS allowance from this file.
        /// </summary>
        [EnableCors(origins: "*", headers: "*", methods: "*")]
        [HttpGet, Route("clearance/requirements/{taxPayerReferenceNumber}/{periodId:int:min(1)}")]
        public async Task<IHttpActionResult> TaxClearanceRequirementValidation(string taxPayerReferenceNumber, int periodId)
        {
            // The merchant check always comes first. No data is touched for a request that fails
            // it, and the reply text is deliberately the same generic "Invalid parameters" used
            // across the controller.
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            // taxPayerReferenceNumber is passed on unchecked. Its only guarantee is that the route
            // segment was present.
            var response = await _entityManager.ValidateTccRequirements(taxPayerReferenceNumber, periodId);
            return Ok(response);
        }

        [EnableCors(origins: "*", headers: "*", methods: "*")]
        [HttpPost, Route("clearance/requirements")]
        public IHttpActionResult ProcessTaxClearanceApplication([FromBody]TaxCertificateApplicationDto input)
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            // Web API binds a [FromBody] parameter as null when the body is missing or cannot be
            // deserialized, so both cases end here.
            if (input == null)
            {
                return BadRequest("No parameter found!");
            }

            // GetServiceUserInfo is a property, read once into the field so the null check and the
            // manager call use the same value.
            serviceUserInfo = GetServiceUserInfo;

            if (serviceUserInfo == null)
            {
                return BadRequest("Invalid parameters type");
            }

            // Whatever the manager returns is sent back as 200. Success or failure of the
            // application is reported only inside the response body.
            var response = _entityManager.ProcessTaxClearanceApplication(input, serviceUserInfo);

            return Ok(response);
        }

        [EnableCors(origins: "*", headers: "*", methods: "*")]
        [HttpGet, Route("clearance/approvedAssessment/{taxPayerReferenceNumber}/{periodId}")]
        public IHttpActionResult DisplayedApprovedAssessment(DataSourceLoadOptions loadOptions, string taxPayerReferenceNumber, int periodId)
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            var viewModel = _entityManager.ApprovedAssessmentsForTcc(taxPayerReferenceNumber, periodId);

            // The key name must match a property on the returned items. DataSourceLoader uses it
            // to keep paging stable when the client sends no sort.
            loadOptions.PrimaryKey = new[] { "AssessmentId" };
            // Load applies the filter, sort and skip/take from loadOptions to the sequence. It
            // composes into the query when the sequence is queryable and works in memory
            // otherwise.
            var loadResult = DataSourceLoader.Load(viewModel, loadOptions);

            return Ok(loadResult);
        }

        [EnableCors(origins: "*", headers: "*", methods: "*")]
        [HttpGet, Route("clearance/getPayerAddress/{taxPayerReferenceNumber}")]
        public IHttpActionResult GetPayerAddress(string taxPayerReferenceNumber)
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            // Only null is rejected. A whitespace reference passes through to the manager.
            if (taxPayerReferenceNumber == null)
            {
                return BadRequest("No parameter found!");
            }

            var response = _entityManager.GetPayerAddress(taxPayerReferenceNumber);
            return Ok(response);
        }

        /// <summary>
        /// This action has no EnableCors attribute, unlike its neighbours, so cross-origin browser
        /// calls get no allowance from here.
        /// </summary>
        [HttpGet, Route("clearance/fetchTccDetailsWebsite/{tccNumber}")]
        public IHttpActionResult FetchTccDetailsForWebsite(string  tccNumber)
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            // tccNo is forwarded without a null or blank check.
            var response = _entityManager.FetchTccDetailsForWebsite(tccNumber);
            return Ok(response);
        }


        /// <summary>
        /// Lists applications awaiting validation, scoped to the signed-in service user rather than
        /// to a payer reference.
        /// </summary>
        [HttpGet, Route("validate/application")]
        public IHttpActionResult TaxClearanceValidateApplication(DataSourceLoadOptions loadOptions)
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            serviceUserInfo = GetServiceUserInfo;

            if (serviceUserInfo == null)
            {
                return BadRequest("Invalid parameters type");
            }

            var viewModel = _entityManager.TaxClearanceValidateApplication(serviceUserInfo);

            // TccApplicationId is the key the client grid uses for these rows.
            loadOptions.PrimaryKey = new[] { "TccApplicationId" };
            var loadResult = DataSourceLoader.Load(viewModel, loadOptions);

            return Ok(loadResult);
        }

        /// <summary>
        /// The route constraint is int while the parameter is long. An id such as 3000000000
        /// exceeds the int range, fails the constraint and never reaches the action.
        /// </summary>
        [HttpGet, Route("validation/application/details/{taxPayerReferenceNumber}/{applicationId:int:min(1)}")]
        public IHttpActionResult GetTaxClearanceValidationDetails(string taxPayerReferenceNumber, long applicationId)
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            var applicationDetails = _entityManager.GetTccApplicationValidationDetailsNew(taxPayerReferenceNumber, applicationId);

            return Ok(applicationDetails);
        }

        /// <summary>
        /// Shares its path with the GET above; the HTTP verb picks the action. It records a
        /// validation decision and passes the acting service user along with it.
        /// </summary>
        [HttpPost, Route("validation/application/details")]
        public IHttpActionResult PostTaxClearanceValidationDetails([FromBody]TaxCertificateApplicationDto input)
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            if (input == null)
            {
                return BadRequest("No parameter found!");
            }

            serviceUserInfo = GetServiceUserInfo;

            if (serviceUserInfo == null)
            {
                return BadRequest("Invalid parameters type");
            }

            var response = _entityManager.ProcessTccApplicationValidationDetailsNew(input, serviceUserInfo);

            return Ok(response);
        }

        /// <summary>
        /// With the prefix this resolves to api/tcc/api/DownladTccInformation/. The action takes no
        /// input and returns the manager's result as it is.
        /// </summary>
        [Route("api/DownladTccInformation/")] 
        [HttpGet]
        public IHttpActionResult GetSelectedAsstRefNoToUpdatePayment()
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            var response = _entityManager.ProcessTccInformationToOldCyveNo();
            return Ok(response);
        }

        /// <summary>
        /// Certificates visible to the current service user, shaped for a DevExtreme grid keyed on
        /// TccNo.
        /// </summary>
        [Route("certificates")]
        [HttpGet]
        public IHttpActionResult GetTaxClearances(DataSourceLoadOptions loadOptions)
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            serviceUserInfo = GetServiceUserInfo;

            if (serviceUserInfo == null)
            {
                return BadRequest("Invalid parameters type");
            }

            var list = _entityManager.GetTaxCertificates(GetServiceUserInfo);

            loadOptions.PrimaryKey = new[] { "TccNo" };
            var loadResult = DataSourceLoader.Load(list, loadOptions);

            return Ok(loadResult);
        }

        /// <summary>
        /// Queues emailing of one or more certificates. The reply only confirms that the job was
        /// queued.
        /// </summary>
        [Route("sendmail")]
        [HttpPost]
        public IHttpActionResult SendTaxClearancesAsEmail([FromBody]List<string> tccs)
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            // A null list and an empty list are both rejected before any header is read.
            if (tccs==null || !tccs.Any())
            {
                return BadRequest("No parameter found!");
            }

            // Sender details come from request headers, not the body. Each missing header gets its
            // own numbered message, 3 for "nm" and 4 for "ea".
            var senderName = Request.GetHeaderValue<string>("nm");

            if (string.IsNullOrWhiteSpace(senderName))
            {
                return BadRequest("Invalid parameters 3");
            }

            var senderEmail = Request.GetHeaderValue<string>("ea");
            if (string.IsNullOrWhiteSpace(senderEmail))
            {
                return BadRequest("Invalid parameters 4");
            }


            // Name holds the display name and Value the email address. The approval action further
            // down fills NameValue differently.
            var sender = new NameValue
            {
                Name = senderName,
                Value = senderEmail
            };

            // The merchant's payer-portal setting goes through EnsureEndsWith('/') and then has
            // the PDF page path appended directly. Every send path in this class builds the same
            // URL this way.
            var assessmentRepositoryBaseUrl = $"{_entityManager.GetMerchantLocalSettingValue(MerchantLocalSettingEnum.PayerPortalBaseUrl).EnsureEndsWith('/')}{PageRedirectionUrl.GetTccInPdfFormat}";

            // Hangfire serializes the method call and its arguments (merchant code, TCC list,
            // sender, URL, flag) to its storage now. A worker builds the TaxCertificateService and
            // runs it later, so send failures never reach this response.
            var jobId = BackgroundJob.Enqueue<TaxCertificateService>(x => x.SendTaxCertificatesWithBarcodeAsync(_merchantCode, tccs, sender, assessmentRepositoryBaseUrl,true));
            // Logging the returned id ties this request to the queued job in Hangfire's storage.
            CyveNoLog.Log.InfoFormat("Send Tax Certificate Job ID = {jobId}", jobId);

            // Status true means only that the job was queued; nothing has been mailed yet.
            var response = new CyveNoResponse
            {
                Status = true,
                StatusMessage = "Request has been submitted and will be processed immediately"
            };

            return Ok(response);
        }

        /// <summary>
        /// Self-service variant that takes an optional body list plus a required TCC in the TccNo
        /// header. The header value is appended to the list: a body of ["A","B"] with header "C"
        /// queues ["A","B","C"], and no body queues ["C"]. Duplicates are not removed.
        /// </summary>
        [EnableCors(origins: "*", headers: "*", methods: "*")]
        [Route("self-send-tcc-to-email")]
        [HttpPost]
        public IHttpActionResult SendSelfServiceTaxClearancesAsEmail([FromBody] List<string> tccs)
        {
            // Any exception from the header reads, the setting lookup or the enqueue is logged and
            // turned into a 500 response. The other two send actions have no such handler.
            try
            {
                if (!ValidateMerchant())
                {
                    return BadRequest("Invalid merchant parameters");
                }

                // These header names differ from the ones read by sendmail ("nm"/"ea") and by
                // sendSelfServicemail, so each client must send the set that matches its route.
                var tccNo = Request.GetHeaderValue<string>("TccNo");
                var senderName = Request.GetHeaderValue<string>("SenderName");
                var senderEmail = Request.GetHeaderValue<string>("SenderMail");

                if (string.IsNullOrWhiteSpace(tccNo))
                {
                    return BadRequest("TCC No. cannot be null");
                }

                if (string.IsNullOrWhiteSpace(senderName))
                {
                    return BadRequest("Sender name cannot be null");
                }

                if (string.IsNullOrWhiteSpace(senderEmail))
                {
                    return BadRequest("Sender email cannot be null");
                }

                // A missing body is treated as an empty list so the header TCC can still be added.
                if (tccs == null) tccs = new List<string>();
                tccs.Add(tccNo);

                if (!tccs.Any())
                {
                    return BadRequest("No TCC numbers found");
                }

                var sender = new NameValue
                {
                    Name = senderName,
                    Value = senderEmail
                };

                var assessmentRepoUrl =
                    $"{_entityManager.GetMerchantLocalSettingValue(MerchantLocalSettingEnum.PayerPortalBaseUrl).EnsureEndsWith('/')}{PageRedirectionUrl.GetTccInPdfFormat}";

                // Queues the same job, with the same final true argument, as the sendmail action.
                var jobId = BackgroundJob.Enqueue<TaxCertificateService>(x =>
                    x.SendTaxCertificatesWithBarcodeAsync(_merchantCode, tccs, sender, assessmentRepoUrl, true));

                CyveNoLog.Log.InfoFormat("Send Tax Certificate Job ID = {jobId}", jobId);

                var response = new CyveNoResponse
                {
                    Status = true,
                    StatusMessage = "Request has been submitted and will be processed immediately"
                };

                return Ok(response);

            }
            catch (Exception ex)
            {
                CyveNoLog.LogException(ex);
                return InternalServerError(ex);
            }

        }

        /// <summary>
        /// Same method name as the previous action. C# allows it because the parameter lists
        /// differ, and attribute routing keeps the two routes apart. Everything here comes from
        /// headers and exactly one TCC is sent.
        /// </summary>
        [EnableCors(origins: "*", headers: "*", methods: "*")]
        [Route("sendSelfServicemail")]
        [HttpPost]
        public IHttpActionResult SendSelfServiceTaxClearancesAsEmail()
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }
            

            var tccNo = Request.GetHeaderValue<string>("TccNo");

            if (string.IsNullOrWhiteSpace(tccNo))
            {
                return BadRequest("Tcc No. cant be null");
            }
            // The list holds only the header's TCC number.
            var tccs = new List<string>();
            tccs.Add(tccNo);
            if (tccs == null || !tccs.Any())
            {
                return BadRequest("No Tcc No. found!");
            }

            // Header names here are camel-cased ("senderName", "senderMail"), unlike the
            // Pascal-cased pair read by self-send-tcc-to-email.
            var senderName = Request.GetHeaderValue<string>("senderName");

            if (string.IsNullOrWhiteSpace(senderName))
            {
                return BadRequest("Sender name cant be null");
            }


            var senderEmail = Request.GetHeaderValue<string>("senderMail");
            if (string.IsNullOrWhiteSpace(senderEmail))
            {
                return BadRequest("Receiver mail can't be null");
            }

            var sender = new NameValue
            {
                Name = senderName,
                Value = senderEmail
            };

            var assessmentRepositoryBaseUrl = $"{_entityManager.GetMerchantLocalSettingValue(MerchantLocalSettingEnum.PayerPortalBaseUrl).EnsureEndsWith('/')}{PageRedirectionUrl.GetTccInPdfFormat}";

            var jobId = BackgroundJob.Enqueue<TaxCertificateService>(x => x.SendTaxCertificatesWithBarcodeAsync(_merchantCode, tccs, sender, assessmentRepositoryBaseUrl,true));
            CyveNoLog.Log.InfoFormat("Send Tax Certificate Job ID = {jobId}", jobId);

            var response = new CyveNoResponse
            {
                Status = true,
                StatusMessage = "Request has been submitted and will be processed immediately"
            };

            return Ok(response);
        }

        /// <summary>
        /// GET side of certificates/approval: the certificates pending approval for this service
        /// user, in a grid keyed on TccNo.
        /// </summary>
        [Route("certificates/approval")]
        [HttpGet]
        public IHttpActionResult GetTaxClearancesForApproval(DataSourceLoadOptions loadOptions)
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            serviceUserInfo = GetServiceUserInfo;

            if (serviceUserInfo == null)
            {
                return BadRequest("Invalid parameters type");
            }

            var list = _entityManager.GetTaxCertificatesForApproval(GetServiceUserInfo);

            loadOptions.PrimaryKey = new[] { "TccNo" };
            var loadResult = DataSourceLoader.Load(list, loadOptions);

            return Ok(loadResult);
        }

        /// <summary>
        /// Returns the manager's list directly. It does not go through DataSourceLoader, so grid
        /// paging options are not applied.
        /// </summary>
        [Route("certificates/agentsApproval")]
        [HttpGet]
        public IHttpActionResult GetTaxAgentsForCertificateApproval()
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            serviceUserInfo = GetServiceUserInfo;

            if (serviceUserInfo == null)
            {
                return BadRequest("Invalid parameters type");
            }

            var list = _entityManager.GetTaxAgentsForCertificateApproval(serviceUserInfo);
            return Ok(list);
        }

        /// <summary>
        /// POST side of certificates/approval. It records each item's decision, then triggers
        /// follow-up work for the approved ones.
        /// </summary>
        [Route("certificates/approval")]
        [HttpPost]
        public IHttpActionResult PostTaxClearancesForApproval([FromBody]List<TccApprovalDetails> tccs)
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            serviceUserInfo = GetServiceUserInfo;

            if (serviceUserInfo == null)
            {
                return BadRequest("Invalid parameters type");
            }

            // The list is checked after the user lookup, so an unresolved user gets "Invalid
            // parameters type" even when the list is also empty.
            if (tccs== null || !tccs.Any())
            {
                return BadRequest("No parameter found!");
            }

            // The service user was resolved above but is not passed to this call; only the list
            // is.
            var response =_entityManager.PostTaxCertificatesForApproval(tccs);
            // Follow-up jobs are queued only when the manager reports overall success. On failure
            // the response goes back with nothing queued.
            if (response.Status)
            {
                // Only items explicitly marked approved continue. With three items of which two
                // are approved, both jobs below receive two entries.
                var approvedTccs = tccs.Where(y => y.ApprovalStatus == true).ToList();
                var hasAlreadyApproved = approvedTccs.Any();
                if (hasAlreadyApproved)
                {
                    var assessmentRepositoryBaseUrl = $"{_entityManager.GetMerchantLocalSettingValue(MerchantLocalSettingEnum.PayerPortalBaseUrl).EnsureEndsWith('/')}{PageRedirectionUrl.GetTccInPdfFormat}";
                    // Here Name holds the payer reference and Value the TCC number, unlike the
                    // sender pairs built elsewhere in this class.
                    var recipients = approvedTccs.Select(y => new NameValue(y.TaxPayerReferenceNumber, y.TccNo)).ToList();
                    var approvedTccNos = approvedTccs.Select(y => y.TccNo).ToList();
                    // Two independent jobs are queued with no continuation between them. They may
                    // run in either order, and one failing does not stop the other.
                    var jobId = BackgroundJob.Enqueue<TaxCertificateService>(x => x.SendTaxCertificateMultipleRecipientAsync(_merchantCode, recipients, assessmentRepositoryBaseUrl));

                    var jobId2 = BackgroundJob.Enqueue<AssessmentPusherService>(x => x.PushAppTccOnline(approvedTccNos));
                    // Only the push job's id is logged.
                    CyveNoLog.Log.InfoFormat("Push Approved Tcc Online Job ID = {jobId}", jobId2);
                }
            }

            return Ok(response);
        }

        /// <summary>
        /// Submits a reversal request for a single certificate on behalf of the current service
        /// user.
        /// </summary>
        [Route("certificates/reversal")]
        [HttpPost]
        public IHttpActionResult PostTaxClearanceReversal([FromBody]TccReversalApprovalDetails tcc)
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            serviceUserInfo = GetServiceUserInfo;

            if (serviceUserInfo == null)
            {
                return BadRequest("Invalid parameters type");
            }

            // A null body and a body without TccNo both end here. An empty string TccNo passes.
            if (tcc?.TccNo==null)
            {
                return BadRequest("No parameter found!");
            }

            var response = _entityManager.PostTaxCertificatesReversalV2(tcc, serviceUserInfo);


            return Ok(response);
        }

        /// <summary>
        /// ty is taken from the query string and forwarded unchanged to choose what
        /// GetTccReversalView returns; rows are keyed on TccReversalId.
        /// </summary>
        [HttpGet, Route("certificates/reversal/view")]
        public IHttpActionResult GetTaxClearanceReversal(DataSourceLoadOptions loadOptions, bool ty)
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            serviceUserInfo = GetServiceUserInfo;

            if (serviceUserInfo == null)
            {
                return BadRequest("Invalid parameters type");
            }

            var viewModel = _entityManager.GetTccReversalView(serviceUserInfo, ty);

            loadOptions.PrimaryKey = new[] { "TccReversalId" };
            var loadResult = DataSourceLoader.Load(viewModel, loadOptions);

            return Ok(loadResult);
        }


        /// <summary>
        /// Verification lookup that needs both tn and ut query values to be non-blank. It calls the
        /// two-string GetTaxCertificates, not the service-user one used by the certificates list.
        /// </summary>
        [HttpGet, Route("certificates/verify")]
        public IHttpActionResult GetTaxCertificate(string tn, string ut)
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            if (string.IsNullOrWhiteSpace(tn) || string.IsNullOrWhiteSpace(ut))
            {
                return BadRequest("Invalid input parameter");
            }

            var record = _entityManager.GetTaxCertificates(tn,ut);

            // The HTTP status is always 200. The outcome is in the body: Status true with code
            // "00" when a record exists, and false with "-1" otherwise.
            var response = new GalriNoResponseStatusEntity<TccDto>
            {
                Status = record != null,
                StatusCode = record != null? "00" : "-1",
                StatusMessage = record != null ?"Record Found" : "Record Not Found",
                ResponseObject = record
            };
            return Ok(response);
        }

        /// <summary>
        /// Inputs come from headers. None of the three values is checked here; whatever
        /// GetHeaderValue yields is passed to the manager.
        /// </summary>
        [EnableCors(origins: "*", headers: "*", methods: "*")]
        [HttpGet, Route("selfservice/certificatesStatus")]
        public IHttpActionResult GetTaxCertificateStatus()
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            var taxPayerReference = Request.GetHeaderValue<string>("Payer-Ref-Number");
            var applicationNo = Request.GetHeaderValue<string>("ApplicationNo");
            var forTccStatus = Request.GetHeaderValue<bool>("ForTccStatus");

            var serverResponse = _entityManager.GetTccStatusDetails(taxPayerReference, forTccStatus, applicationNo);

            return Ok(serverResponse);
        }

        [EnableCors(origins: "*", headers: "*", methods: "*")]
        [HttpGet, Route("selfservice/certificatesApplication")]
        public IHttpActionResult GetTaxCertificateApplication( DataSourceLoadOptions loadOptions)
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            // Same header-driven style as the status endpoint, with a ValidOnly flag that is
            // passed on as a bool.
            var taxPayerReference = Request.GetHeaderValue<string>("Payer-Ref-Number");
            var applicationNo = Request.GetHeaderValue<string>("ApplicationNo");
            var validOnly = Request.GetHeaderValue<bool>("ValidOnly");

            var serverResponse = _entityManager.GetTccApplicationList(taxPayerReference, applicationNo, validOnly);

            loadOptions.PrimaryKey = new[] { "TccApplicationId" };
            // Only ResponseObject reaches the loader. The service response's own status and
            // message are dropped from the reply.
            var loadResult = DataSourceLoader.Load(serverResponse.ResponseObject, loadOptions);

            return Ok(loadResult);
        }


        [EnableCors(origins: "*", headers: "*", methods: "*")]
        [HttpGet, Route("getTccYears")]
        public IHttpActionResult GetTccYears(DataSourceLoadOptions loadOptions)
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            // Years for a selector. Each item exposes Value, which is used as the grid key.
            var list = _entityManager.GetTccYears();
            loadOptions.PrimaryKey = new[] { "Value" };
            var loadResult = DataSourceLoader.Load(list, loadOptions);

            return Ok(loadResult);
        }

       

        [EnableCors(origins: "*", headers: "*", methods: "*")]
        [HttpGet, Route("self-get-tcc-details-by-tccNo")]
        public async Task<IHttpActionResult> GetTccDetailsByTccNoAsynAsync(DataSourceLoadOptions loadOptions,string  tccNo)
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            // The lookup is awaited before loading, so DataSourceLoader works on whatever sequence
            // the task produced.
            var list = await _entityManager.GetTccDetailsByTccNoAsyn(tccNo);
            loadOptions.PrimaryKey = new[] { "TccNo" };
            var loadResult = DataSourceLoader.Load(list, loadOptions);

            return Ok(loadResult);
        }

        [EnableCors(origins: "*", headers: "*", methods: "*")]
        [HttpGet, Route("get-income-source-classification-list")]
        public async Task<IHttpActionResult> GetIncomeSourceClassificationListAsync(DataSourceLoadOptions loadOptions)
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            // Classification items for the income-source picker, keyed on
            // IncomeSourceClassifyItemId.
            var list = await _entityManager.GetIncomeSourceClassificationForDAPayers();
            loadOptions.PrimaryKey = new[] { "IncomeSourceClassifyItemId" };
            var loadResult = DataSourceLoader.Load(list, loadOptions);

            return Ok(loadResult);
        }

        [EnableCors(origins: "*", headers: "*", methods: "*")]
        [HttpGet, Route("income-source-category-list")]
        public IHttpActionResult GetIncomeSourceCategoryList(DataSourceLoadOptions loadOptions)
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            var list = _entityManager.GetIncomeSourceCategoryDtos();
            // Rows with category id 2 are removed before DataSourceLoader runs, so no client
            // filter can bring them back.
            list = list.Where(x => x.IncomeSourceCategoryId!=2);
            loadOptions.PrimaryKey = new[] { "IncomeSourceCategoryId" };
            var loadResult = DataSourceLoader.Load(list, loadOptions);

            return Ok(loadResult);
        }

        [EnableCors(origins: "*", headers: "*", methods: "*")]
        [HttpGet, Route("income-source-type-list")]
        public IHttpActionResult GetIncomeSourceTypeList(DataSourceLoadOptions loadOptions, int? incomeSourceCategoryId)
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            // Null or non-positive ids are rejected: 0 gets a 400, while 5 is passed on as a
            // nullable int.
            if (incomeSourceCategoryId==null || incomeSourceCategoryId <= 0)
            {
                return BadRequest("Invalid income source category ID");
            }

            var list = _entityManager.GetIncomeSourceTypeDtos(incomeSourceCategoryId);
            // Type rows are keyed on IncomeSourceClassifyId.
            loadOptions.PrimaryKey = new[] { "IncomeSourceClassifyId" };
            var loadResult = DataSourceLoader.Load(list, loadOptions);
            return Ok(loadResult);
        }



        /// <summary>
        /// taxYear is optional and defaults to null. Only RecordResponseObject of the manager's
        /// response is paged; its status fields are not returned.
        /// </summary>
        [EnableCors(origins: "*", headers: "*", methods: "*")]
        [HttpGet, Route("get-display-tcc-history")]
        public async Task<IHttpActionResult> GetDisplayTccHistoryAsyn(DataSourceLoadOptions loadOptions, string taxAgentUtin,
            string payerType, string taxYear = null)
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            var viewModel = await _entityManager.GetDisplayTccHistoryAsyn(taxAgentUtin,payerType,taxYear);
            loadOptions.PrimaryKey = new[] { "TccNo" };
            var loadResult = DataSourceLoader.Load(viewModel.RecordResponseObject, loadOptions);

            return Ok(loadResult);
        }

        /// <summary>
        /// Same inputs and shape as get-display-tcc-history, but served by a different manager
        /// method.
        /// </summary>
        [EnableCors(origins: "*", headers: "*", methods: "*")]
        [HttpGet, Route("display-tcc-history")]
        public async Task<IHttpActionResult> DisplayTccHistoryAsyn(DataSourceLoadOptions loadOptions,
            string taxAgentUtin,
            string payerType, string taxYear = null)
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            var viewModel = await _entityManager.DisplayTccHistoryAsyn(taxAgentUtin, payerType, taxYear);
            loadOptions.PrimaryKey = new[] { "TccNo" };
            var loadResult = DataSourceLoader.Load(viewModel.RecordResponseObject, loadOptions);

            return Ok(loadResult);
        }


        /// <summary>
        /// Returns the manager's verification result as it is. tccNo is not checked for null or
        /// blank here.
        /// </summary>
        [EnableCors(origins: "*", headers: "*", methods: "*")]
        [HttpGet, Route("self-verify-tcc-details-by-tccNo")]
        public async Task<IHttpActionResult> VerifyTccDetailsByTccNoAsynAsync(string tccNo)
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            var viewModel = await _entityManager.VerifyTccDetailsByTccNoAsynAsync(tccNo);
            return Ok(viewModel);
        }

        private string GetTccViewer => MiWebHelper.ResolveServerUrl(CyveNo.Core.PageRedirectionUrl.CertificateViewer);

        /// <summary>
        /// Details for printing a certificate, looked up by TCC number and payer reference and
        /// returned unchanged.
        /// </summary>
        [EnableCors(origins: "*", headers: "*", methods: "*")]
        [HttpGet, Route("certificates/printTcc")]
        public IHttpActionResult GetTaxCertificateDetailsForPrinting(string tccNo, string payerReference)
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            var serverResponse = _entityManager.GetTccDetailsForPrinting(tccNo, payerReference);

            return Ok(serverResponse);
        }

        [EnableCors(origins: "*", headers: "*", methods: "*")]
        [HttpGet, Route("certificates/viewTcc")]
        public async Task<IHttpActionResult> ViewGeneratedTccAsync(string tccNo, string payerReference,bool isWithoutTemplate=true)
        {
            string pdfUrl = "http://localhost:5238/api/v1/harmonized/print-demand-notice?year=2024&merchantId=10&harmId=203659&withTemplate=true";

            string savePath = "D:\\Jordan\\Sample";

            string absoluteSavePath = Path.Combine(Directory.GetCurrentDirectory(), savePath);

            if (!Directory.Exists(absoluteSavePath))
            {
                Directory.CreateDirectory(absoluteSavePath);
            }


            var tempFilePath = Path.Combine(Path.GetTempPath(), $"{Guid.NewGuid():N}.pdf");

            var uniqueFileName = $"{"casey".Trim()}{tempFilePath.ToFileInfo().Extension.EnsureStartsWith('.')}";

            var documentPath = tempFilePath;
            await DownloadPdfAsync(pdfUrl, savePath);

            var applicationId = string.Empty;
            if (string.IsNullOrEmpty(tccNo) && string.IsNullOrEmpty(payerReference))
            {
                applicationId = Request.GetHeaderValue<string>("A0dTUM4S");
                var decryptedApplicationId = AppWebExtension.Base64UrlDecode(SessionNullChecker.ObjectToString(applicationId));
            }

            return Ok<string>($"PDF saved to ");
        }

        /// <summary>
        /// Returns ResponseData itself rather than an IHttpActionResult, so Web API always answers
        /// 200. A failed merchant check shows only as StatusCode "-1" in the body.
        /// </summary>
        [EnableCors(origins: "*", headers: "*", methods: "*")]
        [HttpGet, Route("tccInfoStatus")]
        public ResponseData<TCCInfoStatusDto> GetTCCInfoStatus(string taxPayerRefNo, int? taxYear = null)
        {
            var responseData = new ResponseData<TCCInfoStatusDto>();
            if (!ValidateMerchant())
            {
                responseData.StatusCode = "-1";
                responseData.StatusMessage = "Invalid parameters";
                responseData.RecordResponseObject = null;
                return responseData;
            }

            // The manager's object replaces the empty one created above, so none of its defaults
            // carry over.
            responseData = _entityManager.GetTCCInfoStatus(taxPayerRefNo, taxYear);

            return responseData;
        }

        /// <summary>
        /// Downloads one file into savePath under a fresh GUID name with a .pdf extension, so
        /// repeated calls never overwrite each other. The HttpClient is disposed when the call
        /// ends.
        /// </summary>
        public async Task DownloadPdfAsync(string fileUrl, string savePath)
        {
            using (HttpClient client = new HttpClient())
            {
                // EnsureSuccessStatusCode throws for any non-2xx reply. That exception, like a
                // network failure, is written to the console and rethrown with throw; so the
                // caller gets the original exception and stack.
                try
                {
                    // Send the GET request to download the PDF file
                    HttpResponseMessage response = await client.GetAsync(fileUrl);

                    // Ensure the request was successful (status code 200)
                    response.EnsureSuccessStatusCode();

                    // Read the response content
                    byte[] fileBytes = await response.Content.ReadAsByteArrayAsync();

                    // Create the full file path
                    string filePath = Path.Combine(savePath, $"{Guid.NewGuid():N}.pdf");

                    // Write the file bytes to the specified location
                    File.WriteAllBytes(filePath, fileBytes);

                    Console.WriteLine($"File saved to {savePath}");
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"Error downloading PDF: {ex.Message}");
                    throw;
                }
            }
        }

    }
}
