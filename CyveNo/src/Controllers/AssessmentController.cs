/*
 * Exposes the Web API endpoints for income tax returns, high-net-worth checks, assessment and
 * objection validation, tax agent annual and monthly returns, and tax history, and hands almost
 * all of the work to the inherited _entityManager. Every routed action calls ValidateMerchant
 * before doing anything else. Actions that need the caller then load GetServiceUserInfo into the
 * inherited serviceUserInfo field. Posts that carry files pass one of the ManageUploaded… methods
 * to the entity manager as a callback; the callback reads the current System.Web request, writes
 * under a configured upload folder and returns virtual paths. HandlePayerLocalization turns a
 * reference number or UTIN into a local payer reference, registering the payer from remote
 * registration data when needed. Successful multipart returns and approved validations enqueue a
 * Hangfire SendAssessmentNotice job.
 */
using DevExtreme.AspNet.Data;
using Hangfire;
using GalriNo.Extensions;
using GalriNo.Json.Extensions;
using GalriNo.Utilities;
using GalriNo.WebApi.Security.Attributes;
using GalriNo.IO.Extensions;
using GalriNo.WebApi.Extensions;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using System.Web.Http.Cors;
using CyveNo.Controllers;
using CyveNo.Core;
using CyveNo.Core.Domain;
using CyveNo.Core.Domain.Dto;
using CyveNo.Core.Domain.ViewModel;
using CyveNo.Core.Extensions;
using CyveNo.Core.Logging;
using CyveNo.Core.Utilities;
using CyveNo.Models;
using CyveNo.Service;

namespace CyveNo.Controllers
{
    /// <summary>
    /// Each Route below is appended to this prefix, so "payer/incomeReturns/items" is served at
    /// api/assessment/payer/incomeReturns/items, and "assessments" at api/assessment/assessments.
    /// </summary>
    [RoutePrefix("api/assessment")]
    public class AssessmentController : BaseController
    {

        /// <summary>
        /// Returns the generic lookups from GetTaxPayerReturnsItems. GetIncomeSourceClassification
        /// also sends this same data back in its LookUp property.
        /// </summary>
        [HttpGet]
        [Route("payer/incomeReturns/items")]
        public IHttpActionResult GetTaxPayerReturnsItem()
        {
            // A failed merchant check returns 400 before any other step, and nothing is read from
            // the request. Every routed action below repeats this guard first.
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            var response = _entityManager.GetTaxPayerReturnsItems();
            return Ok(response);
        }


        /// <summary>
        /// JSON-body form of the income tax returns post. After the merchant, body, user and RFN
        /// checks it only logs the inputs and answers 200 with a fixed "Service Discontinued!"
        /// message. The entity manager is never called, and Status is left at whatever
        /// CyveNoResponse sets by default.
        /// </summary>
        [HttpPost]
        [Route("payer/incomeTaxReturns")]
        public IHttpActionResult PostTaxPayerIncomeTaxReturns([FromBody] TaxPayerIncomeTaxReturnsViewModel inputs)
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            if (inputs == null)
            {
                return BadRequest("No parameter found!");
            }

            // Writes the caller to the inherited serviceUserInfo field. Later steps in the same
            // request, including callbacks passed to the entity manager, read it from there.
            serviceUserInfo = GetServiceUserInfo;
            if (serviceUserInfo == null)
            {
                return BadRequest("Invalid parameters type");
            }

            // The RFN header must be present and not blank; otherwise the reply is 400 "Invalid
            // parameters type 1".
            var rfn = Request.GetHeaderValue<string>("RFN");
            if (rfn.IsNullOrWhiteSpace())
            {
                return BadRequest("Invalid parameters type 1");
            }

            CyveNoLog.Log.Info(inputs);

            return Ok(new CyveNoResponse { StatusMessage = "Service Discontinued!" });
        }


        /// <summary>
        /// Multipart form of the returns post. The JSON model arrives in the form field "Inputs",
        /// and the supporting files arrive as named file parts that ManageUploadedDocument later
        /// picks out by the names given in the "FileDetails" field.
        /// </summary>
        [HttpPost]
        [MiMimeMultipart]
        [Route("payer/incomeTaxReturnsNew")]
        [EnableCors(origins: "*", headers: "*", methods: "*")]
        public IHttpActionResult PostTaxPayerIncomeTaxReturns()
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            // Checked before the form is touched, so a plain JSON or urlencoded post is answered
            // with 415 instead of an empty form.
            if (!Request.Content.IsMimeMultipartContent())
            {
                return StatusCode(HttpStatusCode.UnsupportedMediaType);
            }

            // The form is read through System.Web's HttpContext.Current rather than the Web API
            // content. Both this method and ManageUploadedDocument rely on that request being
            // available on the current thread.
            var inputs = HttpContext.Current.Request.Form["Inputs"];
            if (inputs.IsNullOrWhiteSpace())
            {
                return BadRequest("No parameter found");
            }

            // Newtonsoft returns null for the JSON literal null, which the next check catches.
            // Malformed JSON throws instead of returning null.
            var returns = JsonConvert.DeserializeObject<TaxPayerIncomeTaxReturnsViewModel>(inputs);

            if (returns == null)
            {
                return BadRequest("No parameter found!");
            }

            serviceUserInfo = GetServiceUserInfo;
            if (serviceUserInfo == null)
            {
                return BadRequest("Invalid parameters type");
            }

            var rfn = Request.GetHeaderValue<string>("RFN");
            if (rfn.IsNullOrWhiteSpace())
            {
                return BadRequest("Invalid parameters type 1");
            }

            CyveNoLog.Log.Info(returns);

            // Builds the audit name as "Fullname<Username>". For example, Fullname "Admin User"
            // and Username "admin" give "Admin User<admin>".
            var createdby = $"{serviceUserInfo.Fullname.ObjectToString()}<{serviceUserInfo.Username.ObjectToString()}>";
            // Resolves the payer by the reference number in the returns, with no UTIN. A failed
            // lookup is still sent back as HTTP 200, so clients must read its Status field.
            var taxPayerReferenceNumberResponse = HandlePayerLocalization(null, _merchantCode, returns.TaxPayerReferenceNumber, createdby);
            if (taxPayerReferenceNumberResponse.Status is false)
                return Ok(taxPayerReferenceNumberResponse);


            // Copies the configured StudentAllowRevenueOffices onto the model before posting, so
            // the entity manager sees the current configuration value instead of any value the
            // client sent.
            returns.StudentAllowRevenueOffices = Global.Configs.StudentAllowRevenueOffices;
            // ManageUploadedDocument is passed as a callback. The entity manager chooses the Guid
            // it is called with, and that Guid becomes the folder the files are written under.
            var response = _entityManager.PostTaxPayerIncomeTaxReturns(rfn, returns, serviceUserInfo,
                ManageUploadedDocument);



            // The notice is enqueued only on success. Guid.Parse runs here, at enqueue time, so a
            // ResponseObject that is not a Guid throws a FormatException before any job is stored.
            // Hangfire stores the merchant code, reference number and parsed Guid as evaluated
            // values.
            if (response.Status)
            {
                BackgroundJob.Enqueue<CyveNoServiceManager>(x => x.SendAssessmentNotice(_merchantCode, response.ReferenceNumber, Guid.Parse(response.ResponseObject)));
            }

            return Ok(response);
        }


        /// <summary>
        /// Accepts documents as byte arrays inside a JSON body and writes them under a fresh Guid
        /// folder for each call. Two calls therefore never share a folder.
        /// </summary>
        [HttpPost]
        [Route("payer/UploadDocumentTest")]
        public IHttpActionResult UploadDocument([FromBody] List<DocumentUploadDetails> documentDetails)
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

            if (documentDetails is not null)
            {
                // ManageUploadedDocuments always returns a list, never null. Any non-null body
                // reaches the success reply, including an empty list or items whose bytes or names
                // were skipped.
                var result = ManageUploadedDocuments(Guid.NewGuid(), documentDetails);
                if (result is not null)
                {
                    return Ok("Record Uploaded Successfully");
                }
            }
            // Reached only when the body did not bind, that is, when documentDetails is null.
            return BadRequest($"Record Unable to Uploaded Successful");
        }


        #region NEW IMPLEMENTATION 26-10-24
        /// <summary>
        /// Self-service returns post. Unlike the other posts, it takes the caller's user info from
        /// the body (inputs.ServiceUserInfo) rather than from GetServiceUserInfo.
        /// </summary>
        [HttpPost]
        [Route("payer/selfServiceIncomeTaxReturnsNew")]
        [EnableCors(origins: "*", headers: "*", methods: "*")]
        public async Task<IHttpActionResult> PostSelfServiceTaxPayerIncomeTaxReturnsAsync([FromBody] DirectTaxPayerIncomeTaxReturnsViewModel inputs)
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }
            if (inputs == null)
            {
                return BadRequest("No parameter found!");
            }

            // The body supplies the user. A missing ServiceUserInfo stops the request here with
            // 400.
            serviceUserInfo = inputs.ServiceUserInfo;
            if (serviceUserInfo == null)
            {
                return BadRequest("Invalid parameters type");
            };

            CyveNoLog.Log.Info(inputs);

            // Same "Fullname<Username>" audit name as the multipart post. HandlePayerLocalization
            // uses it only if it has to register the payer.
            var createdby = $"{serviceUserInfo.Fullname.ObjectToString()}<{serviceUserInfo.Username.ObjectToString()}>";
            // An empty reference number makes HandlePayerLocalization look the payer up by
            // PayerUtin. Its ResponseObject is the resolved reference number used below.
            var taxPayerReferenceNumberResponse = HandlePayerLocalization(inputs.PayerUtin, _merchantCode, "", createdby);
            if (taxPayerReferenceNumberResponse.Status is false)
                return Ok(taxPayerReferenceNumberResponse);

            // The high-net-worth gate applies only when IncomeSourceClassifyId is 1 or 2. Any
            // other classification goes straight to the post.
            if (new[] { 1, 2 }.Contains(inputs.IncomeSourceClassifyId))
            {
                // Employment-only means that employment source amounts sum above zero and business
                // amounts sum to zero or less. For example, sources 100 and 200 with no business
                // income give 300 > 0 and 0 <= 0, so the result is true. Both lists must be
                // non-null, or Sum throws.
                var isEmploymentIncomeOnly = inputs.EmploymentIncome.Sum(x => x.EmploymentIncomeSource.Sum(k => k.Amount)) > 0
                                        && inputs.BusinessIncome.Sum(x => x.Amount) <= 0;

                // Checks against the reference number resolved by HandlePayerLocalization, not a
                // value from the body, together with the configured new tax year start date.
                var checkHighNetWorthStatusResponse = _entityManager.CheckHighNetworthStatus(inputs.TaxInfo.GrossIncome,
                    taxPayerReferenceNumberResponse.ResponseObject, Global.Configs.NewTaxYearCommenceDate);

                // A failed high-net-worth check blocks the post only when the income is not
                // employment-only. For employment-only payers the check still runs, but its result
                // is ignored.
                if (checkHighNetWorthStatusResponse.Status is false && !isEmploymentIncomeOnly)
                    return Ok(checkHighNetWorthStatusResponse);
            }

            // Passes the resolved reference number and the byte-array callback
            // ManageUploadedDocuments. The entity manager calls that callback with its own
            // transaction Guid.
            var response = _entityManager.PostSelfServiceTaxPayerIncomeTaxReturns(taxPayerReferenceNumberResponse.ResponseObject,
                inputs, serviceUserInfo, ManageUploadedDocuments);

            if (response.Status)
            {
                // Runs only after a successful post and is awaited before replying, so an
                // exception here replaces the post's response. The flag passed is false.
                await _entityManager.UpdateAssessmentUploadAndEmailStatus(inputs.TaxInfo.AssessmentNumber, inputs.TaxInfo.PaymentCode, false);
            }

            return Ok(response);
        }

        #endregion NEW IMPLEMENTATION 26-10-24


        /// <summary>
        /// Writes each document's byte array to disk and returns one AssessmentDocItem per file
        /// written. Items with no SupportDocument, with empty bytes or with a blank file name are
        /// skipped without error. A null or empty input gives an empty list.
        /// </summary>
        public List<AssessmentDocItem> ManageUploadedDocuments(Guid transactionGuid, List<DocumentUploadDetails> fileUploadDetails)
        {
            var supportFilesLocation = new List<AssessmentDocItem>();

            var uploadPath = CyveNoConfigs.DocumentTemplate.UploadSelfEmployedAnnualReturns;
            // One timestamp serves every file in the call. Two documents with the same file name
            // and income type therefore map to the same path.
            var requestDate = DateTime.Now;

            if (fileUploadDetails is not null && fileUploadDetails.Count > 0)
            {
                CyveNoLog.Log.Debug(fileUploadDetails);

                foreach (var details in fileUploadDetails)
                {
                    var SupportDocument = details.SupportDocument;
                    if (SupportDocument?.FileBytesArray != null && SupportDocument.FileBytesArray.Length > 0)
                    {
                        var uploadedFileName = SupportDocument.FileName;
                        if (!uploadedFileName.IsNullOrWhiteSpace())
                        {
                            // Builds the file name from the timestamp in yy-MM-dd HH-mm-ss form,
                            // the income type value and the client's file name. Path.GetFileName
                            // drops any directory part, so "scans/report.pdf" becomes
                            // "report.pdf".
                            var generateFileName = $"{requestDate:yy-MM-dd HH-mm-ss}_{details.GetIncomeTypeEnum}_{Path.GetFileName(uploadedFileName)}";
                            // The virtual path is the upload root with a trailing slash ensured,
                            // then the merchant code, the transaction Guid and the generated name,
                            // giving root/merchant/guid/name.
                            var vdir = $"{uploadPath.EnsureEndsWith('/')}{_merchantCode}/{transactionGuid}/{generateFileName}";
                            // MapPath turns the virtual path into a physical one. It needs
                            // HttpContext.Current, so this method only works while a request is
                            // being served.
                            var filePath = System.Web.HttpContext.Current.Server.MapPath(vdir);
                            // Runs before the write so that the merchant and Guid folders are in
                            // place for the save.
                            filePath.EnsureDirectoryExists();

                            CyveNoCoreHelper.SaveBytesToFile(details.SupportDocument.FileBytesArray, filePath);

                            // Stores the virtual path, not the physical one, and records
                            // IncomeType as the FileType.
                            supportFilesLocation.Add(new AssessmentDocItem
                            {
                                FilePath = vdir,
                                FileType = details.IncomeType,
                            });
                        }
                    }
                }
            }

            return supportFilesLocation;
        }


        /// <summary>
        /// Multipart high-net-worth check using the same "Inputs" JSON field as the multipart
        /// returns post. No payer lookup or registration happens here.
        /// </summary>
        [HttpPost]
        [Route("assessment/CheckHighNetworthStatus")]
        [MiMimeMultipart]
        [EnableCors(origins: "*", headers: "*", methods: "*")]
        public IHttpActionResult CheckHighNetworthStatus()
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid merchant");
            }

            if (!Request.Content.IsMimeMultipartContent())
            {
                return StatusCode(HttpStatusCode.UnsupportedMediaType);
            }

            var inputs = HttpContext.Current.Request.Form["Inputs"];
            if (inputs.IsNullOrWhiteSpace())
            {
                return BadRequest("No parameter found");
            }

            var returns = JsonConvert.DeserializeObject<TaxPayerIncomeTaxReturnsViewModel>(inputs);
            if (returns == null)
            {
                return BadRequest("No parameter found!");
            }

            serviceUserInfo = GetServiceUserInfo;
            if (serviceUserInfo == null)
            {
                return BadRequest("Invalid parameters type");
            }

            CyveNoLog.Log.Info(returns);

            // Same employment-only test as the self-service post. For example, employment 500 with
            // business 0 gives true and skips the check; employment 500 with business 50 gives
            // false and runs the check.
            var checkForHighNeworth = returns.EmploymentIncome.Sum(x => x.EmploymentIncomeSource.Sum(k => k.Amount)) > 0
                        && returns.BusinessIncome.Sum(x => x.Amount) <= 0;
            // Employment-only payers get an immediate success with StatusCode "0" and no entity
            // manager call.
            if (checkForHighNeworth)
            {
                return Ok(new CyveNoResponse
                {
                    StatusMessage = "Not Neccessary",
                    StatusCode = "0",
                    Status = true
                });
            }

            // Uses the reference number from the body as given, without running
            // HandlePayerLocalization first.
            var result = _entityManager.CheckHighNetworthStatus(returns.TaxInfo.GrossIncome,
                returns.TaxPayerReferenceNumber, Global.Configs.NewTaxYearCommenceDate);

            return Ok(result);
        }


        /// <summary>
        /// Tax computation for a TaxComputeRequest. ModelState is checked before the null check,
        /// and either failure gives 400. The result is awaited and returned as is.
        /// </summary>
        [HttpPost]
        [Route("assessment/ComputeTaxBasedFinacialAct2023")]
        public async Task<IHttpActionResult> ComputeTaxBasedFinacialAct2023Async(TaxComputeRequest request)
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid merchant");
            }

            if (!ModelState.IsValid)
            {
                return BadRequest("No parameter found");
            }

            if (request == null)
            {
                return BadRequest("No parameter found!");
            }

            CyveNoLog.Log.Info(request);
            var response = await _entityManager.ComputeTaxBasedFinacialAct2023Async(request);

            return Ok(response);
        }


        /// <summary>
        /// Same flow as the computation above, but it takes a TaxComputationRequestDto and calls
        /// the "Actual" variant on the entity manager.
        /// </summary>
        [EnableCors(origins: "*", headers: "*", methods: "*")]
        [HttpPost]
        [Route("assessment/ComputeActualTaxBasedFinacialAct2023")]
        public async Task<IHttpActionResult> ComputeActualTaxBasedFinacialAct2023Async(TaxComputationRequestDto request)
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid merchant");
            }

            if (!ModelState.IsValid)
            {
                return BadRequest("No parameter found");
            }

            if (request == null)
            {
                return BadRequest("No parameter found!");
            }

            CyveNoLog.Log.Info(request);
            var response = await _entityManager.ComputeTaxBasedFinacialAct2023ActualAsync(request);

            return Ok(response);
        }

        /// <summary>
        /// JSON-body high-net-worth check. It needs no user info and, like the multipart check,
        /// passes the body's reference number straight through.
        /// </summary>
        [HttpPost]
        [Route("payer/CheckHighNetworthSelfStatus")]
        public IHttpActionResult CheckHighNetworthSelfStatus([FromBody] HighNetWorthTaxInfo inputs)
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid merchant");
            }

            if (inputs == null)
            {
                return BadRequest("No parameter found!");
            }

            CyveNoLog.Log.Info(inputs);

            var result = _entityManager.CheckHighNetworthStatus(inputs.GrossIncome,
                inputs.TaxPayerReferenceNumber, Global.Configs.NewTaxYearCommenceDate);

            return Ok(result);
        }


        /// <summary>
        /// Gives a DevExtreme grid the high-net-worth payer list. includeAll is passed through to
        /// the entity manager. DataSourceLoader applies the grid's filter, sort and paging options
        /// to the returned data.
        /// </summary>
        [HttpGet]
        [Route("allHighNetworthPayers")]
        [EnableCors(origins: "*", headers: "*", methods: "*")]
        public IHttpActionResult GetAllHighNetworthPayerAsync(DataSourceLoadOptions loadOptions,
            bool includeAll = false)
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            var viewData = _entityManager.GetAllHighNetworthPayerAsync(includeAll);

            // Tells DataSourceLoader which field identifies a row; TaxPayerReferenceNumber is the
            // key here.
            loadOptions.PrimaryKey = new[] { "TaxPayerReferenceNumber" };

            var response = DataSourceLoader.Load(viewData, loadOptions);

            return Ok(response);
        }


        /// <summary>
        /// Updates high-net-worth status only for entries whose reference number can be resolved by
        /// HandlePayerLocalization. Null entries and entries with blank reference numbers are
        /// dropped before the lookup.
        /// </summary>
        [HttpPost]
        [Route("updateHighNetworthPayerStatus")]
        [EnableCors(origins: "*", headers: "*", methods: "*")]
        public async Task<IHttpActionResult> UpdateHighNetworthPayerStatusAsync([FromBody] List<HighNetWorthTaxInfo> inputs)
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            if (inputs == null)
            {
                return BadRequest("No parameter found!");
            }

            CyveNoLog.Log.Info(inputs);

            List<HighNetWorthTaxInfo> validInputs = new List<HighNetWorthTaxInfo>();
            foreach (var inputItem in inputs)
            {
                // The placeholder carries only the resolved reference number. It is used for
                // matching, not for the update itself.
                var inp = new HighNetWorthTaxInfo();
                if (inputItem != null && !inputItem.TaxPayerReferenceNumber.IsNullOrWhiteSpace())
                {
                    // Called with no createdBy, so any payer registered from remote data during
                    // this lookup is recorded as created by "System Admin".
                    var taxPayerReferenceNumberResponse = HandlePayerLocalization("", _merchantCode, inputItem.TaxPayerReferenceNumber);
                    if (taxPayerReferenceNumberResponse.Status)
                    {
                        inp.TaxPayerReferenceNumber = taxPayerReferenceNumberResponse.ResponseObject;
                        validInputs.Add(inp);
                    }
                }

            }

            // An empty set of resolved numbers gives 400, and no update is attempted.
            if (validInputs == null || !validInputs.Any())
            {
                return BadRequest("No valid Tax Payer Reference Number found!");
            }

            // Keeps the original input items, with all their fields, whose own reference number
            // equals some resolved number. For example, if "A1" resolves to "A1" it is kept. If it
            // resolves to a different value, it is kept only when another input already carries
            // that value. Duplicate inputs are kept as duplicates.
            var validTpRnForUpdate = inputs.Where(x => validInputs.Any(v => v.TaxPayerReferenceNumber == x.TaxPayerReferenceNumber)).ToList();

            var response = await _entityManager.UpdateHighNetworthPayerStatusAsync(validTpRnForUpdate);

            return Ok(response);
        }


        /// <summary>
        /// Clears the high-net-worth state for all payers through the entity manager. No body, user
        /// or payer checks are made.
        /// </summary>
        [HttpPost]
        [Route("reset-all-highNetworthPayers")]
        [EnableCors(origins: "*", headers: "*", methods: "*")]
        public async Task<IHttpActionResult> ResetAllHighNetworthPayersAsync()
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            var response = await _entityManager.ResetAllHighNetworthPayersAsync();

            return Ok(response);
        }

        /// <summary>
        /// Callback for the multipart returns post. "FileDetails" is a JSON list whose FileName
        /// values name the file parts to save. A missing, blank or empty list gives an empty
        /// result, so the post goes ahead with no documents.
        /// </summary>
        public List<AssessmentDocItem> ManageUploadedDocument(Guid transactionGuid)
        {
            var httpRequest = HttpContext.Current.Request;

            var supportFilesLocation = new List<AssessmentDocItem>();

            var fileDetails = httpRequest.Form["FileDetails"];
            if (fileDetails.IsNullOrWhiteSpace())
            {
                return supportFilesLocation;
            }

            var domainFileDetails = JsonConvert.DeserializeObject<List<FileUploadDetails>>(fileDetails);
            if (domainFileDetails == null || !domainFileDetails.Any())
            {
                return supportFilesLocation;
            }

            CyveNoLog.Log.Debug(domainFileDetails);

            var uploadPath = CyveNoConfigs.DocumentTemplate.UploadSelfEmployedAnnualReturns;
            var requestDate = DateTime.Now;
            foreach (var details in domainFileDetails)
            {
                // Request.Files is looked up by the form part name taken from FileDetails. A name
                // with no matching part yields null and is skipped.
                var postedFile = HttpContext.Current.Request.Files[details.FileName];
                if (postedFile != null && postedFile.ContentLength > 0)
                {
                    var uploadedFileName = postedFile.FileName;
                    if (!uploadedFileName.IsNullOrWhiteSpace())
                    {
                        // The stored name uses the uploaded file's own name, not the FileDetails
                        // key, after the timestamp and income type. The folder layout matches
                        // ManageUploadedDocuments.
                        var generateFileName = $"{requestDate:yy-MM-dd HH-mm-ss}_{details.GetIncomeTypeEnum}_{Path.GetFileName(uploadedFileName)}";
                        var vdir = $"{uploadPath.EnsureEndsWith('/')}{_merchantCode}/{transactionGuid}/{generateFileName}";
                        var filePath = System.Web.HttpContext.Current.Server.MapPath(vdir);
                        filePath.EnsureDirectoryExists();

                        // The whole part stream is read into memory before it is written.
                        CyveNoCoreHelper.SaveBytesToFile(postedFile.InputStream.ToByteArray(), filePath);

                        // FileType comes from the FileDetails entry, not from the uploaded part.
                        supportFilesLocation.Add(new AssessmentDocItem
                        {
                            FilePath = vdir,
                            FileType = details.FileType,
                        });
                    }
                }
            }

            return supportFilesLocation;
        }


        /// <summary>
        /// Lists assessments waiting for the validation step chosen by tt, filtered by the caller's
        /// user info, for a DevExtreme grid.
        /// </summary>
        [HttpGet]
        [Route("assessments/validate")]
        public IHttpActionResult GetAssessmentForValidation(DataSourceLoadOptions loadOptions, int tt)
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

            // Casting an int to an enum does not check that the value is defined, so an unknown tt
            // reaches the entity manager unchanged.
            var validationTarget = (AssessmentValidationTranStatus)tt;
            var viewData = _entityManager.GetAssessmentForValidation(serviceUserInfo, validationTarget);

            loadOptions.PrimaryKey = new[] { "TaxPayerReferenceNumber" };
            var response = DataSourceLoader.Load(viewData, loadOptions);

            return Ok(response);
        }


        /// <summary>
        /// Lists assessments filtered by the caller's revenue offices, reference number and
        /// self-service flag, keyed by AssessmentId for the grid.
        /// </summary>
        [HttpGet]
        [Route("assessments")]
        public IHttpActionResult GetAssessments(DataSourceLoadOptions loadOptions)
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

            var filter = new AssessmentSearchInput()
            {
                RevenueOffices = serviceUserInfo.RevenueOffices,
                ReferenceNumber = serviceUserInfo.ReferenceNumber,
                IsSelfServiceUser = serviceUserInfo.IsSelfServiceUser,
            };
            var viewData = _entityManager.GetAssessments(filter);

            loadOptions.PrimaryKey = new[] { "AssessmentId" };
            var response = DataSourceLoader.Load(viewData, loadOptions);

            return Ok(response);
        }


        /// <summary>
        /// Same filter and key as GetAssessments, but it reads from GetAllAssessments.
        /// </summary>
        [HttpGet]
        [Route("allAssessments")]
        public IHttpActionResult GetAllAssessments(DataSourceLoadOptions loadOptions)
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

            var filter = new AssessmentSearchInput()
            {
                RevenueOffices = serviceUserInfo.RevenueOffices,
                ReferenceNumber = serviceUserInfo.ReferenceNumber,
                IsSelfServiceUser = serviceUserInfo.IsSelfServiceUser,
            };
            var viewData = _entityManager.GetAllAssessments(filter);

            loadOptions.PrimaryKey = new[] { "AssessmentId" };
            var response = DataSourceLoader.Load(viewData, loadOptions);

            return Ok(response);
        }


        /// <summary>
        /// Grid of a payer's assessments, filtered down to approved ones. The payer comes from the
        /// route segment. The user info is required, but it is not passed to the query.
        /// </summary>
        [HttpGet]
        [Route("assessment/approvedAssessment/{taxPayerReferenceNumber}")]
        public IHttpActionResult GetApprovedAssessment(string taxPayerReferenceNumber, DataSourceLoadOptions loadOptions)
        {
            var payerReferenceNumber = taxPayerReferenceNumber;
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            serviceUserInfo = GetServiceUserInfo;
            if (serviceUserInfo == null)
            {
                return BadRequest("Invalid parameters type");
            }

            var assessmentData = _entityManager.ValidAssessments(payerReferenceNumber);
            // "== true" keeps only rows where IsApproved is true. The filter is applied before the
            // grid options, so paging and counts cover approved rows only.
            assessmentData = assessmentData.Where(x => x.IsApproved == true);

            loadOptions.PrimaryKey = new[] { "AssessmentId" };

            var response = DataSourceLoader.Load(assessmentData, loadOptions);

            return Ok(response);
        }


        /// <summary>
        /// Returns valid assessments for the payer and tax year taken from the Payer-Ref-Number and
        /// Tax-Year headers. Neither header is checked for blank values before the call.
        /// </summary>
        [HttpGet]
        [EnableCors(origins: "*", headers: "*", methods: "*")]
        [Route("validAssessments")]
        public IHttpActionResult GetAssessmentByTaxPayerReferenceNumberAndAssessmentYear()
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            var payerRefNumber = Request.GetHeaderValue<string>("Payer-Ref-Number");
            var taxYear = Request.GetHeaderValue<string>("Tax-Year");

            var assessmentData = _entityManager.ValidAssessments(payerRefNumber, fiscalPeriod: taxYear);

            return Ok(assessmentData);
        }


        /// <summary>
        /// Looks up an assessment's status by the Assess-Ref-Number header. A missing header is
        /// passed on to the entity manager as whatever GetHeaderValue returns.
        /// </summary>
        [HttpGet]
        [EnableCors(origins: "*", headers: "*", methods: "*")]
        [Route("selfservice/assessmentStatus")]
        public IHttpActionResult GetAssessmentStatusByAssessmentRefNo()
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            var assRefNum = Request.GetHeaderValue<string>("Assess-Ref-Number");

            var assessment = _entityManager.GetAssessmentStatus(assessmentRefNo: assRefNum);

            return Ok(assessment);
        }


        /// <summary>
        /// Returns one payer's assessment details for the validation step chosen by tt. No user
        /// info is required.
        /// </summary>
        [HttpGet]
        [Route("assessment/details")]
        public IHttpActionResult GetAssessmentDetails(string payerReferenceNumber, int tt)
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            var validationTarget = (AssessmentValidationTranStatus)tt;
            var response = _entityManager.GetAssessmentDetailsForValidation(payerReferenceNumber, validationTarget);
            return Ok(response);
        }


        /// <summary>
        /// Records a validation decision on an assessment. The payer comes from the PFN header and
        /// the target step from the TT header, and both are required.
        /// </summary>
        [HttpPost]
        [Route("assessment/details")]
        public IHttpActionResult PostAssessmentDetails([FromBody] MasterAssessmentDisplayItem input)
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

            if (input == null)
            {
                return BadRequest("No parameter found!");
            }

            var payerReferenceNo = Request.GetHeaderValue<string>("PFN");
            if (payerReferenceNo.IsNullOrWhiteSpace())
            {
                return BadRequest("Invalid parameters type 1");
            }

            // TT is checked for presence before GetHeaderValue<int> reads it, so a missing header
            // gives a clear 400 instead of a conversion result.
            if (!Request.Headers.Contains("TT"))
                return BadRequest("Invalid parameters type 2");

            var validationTarget = (AssessmentValidationTranStatus)Request.GetHeaderValue<int>("TT");

            var response = _entityManager.PostAssessmentForValidation(input, payerReferenceNo,
                validationTarget, serviceUserInfo);

            //Send Notification if assessment was successfully approved

            if (response.Status && validationTarget == AssessmentValidationTranStatus.Approved && response.ResponseObject.Any())
            {
                // Enqueued only when the post succeeded, the target step is Approved and
                // ResponseObject holds at least one item. ToList fixes the items as the values
                // Hangfire stores with the job.
                BackgroundJob.Enqueue<CyveNoServiceManager>(x => x.SendAssessmentNotice(_merchantCode, response.ReferenceNumber, response.ResponseObject.ToList()));
            }

            return Ok(response);
        }

        /// <summary>
        /// Summary of tax agent annual returns filtered by the caller, keyed by
        /// TaxAgentReferenceNumber for the grid.
        /// </summary>
        [HttpGet]
        [Route("annualReturns/agent/view")]
        public IHttpActionResult GetAgentTaxReturnsList(DataSourceLoadOptions loadOptions)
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

            var filter = new PayerSearchInput()
            {
                RevenueOffices = serviceUserInfo.RevenueOffices,
                ReferenceNumber = serviceUserInfo.ReferenceNumber,
                IsSelfServiceUser = serviceUserInfo.IsSelfServiceUser,
            };
            var filterData =
                _entityManager.GetTaxAgentAnnualReturnsSummary(filter);

            loadOptions.PrimaryKey = new[] { "TaxAgentReferenceNumber" };
            var response = DataSourceLoader.Load(filterData, loadOptions);

            return Ok(response);
        }


        /// <summary>
        /// An overload that shares the name of the summary action but has its own route. It returns
        /// the employee rows for one agent rfn and year yr, keyed by EmployeeReturnsId.
        /// </summary>
        [HttpGet]
        [Route("annualReturns/agent/details")]
        public IHttpActionResult GetAgentTaxReturnsList(DataSourceLoadOptions loadOptions, string rfn, int yr)
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            var viewData = _entityManager.GetTaxAgentAnnualReturnsDetails(rfn, yr);

            loadOptions.PrimaryKey = new[] { "EmployeeReturnsId" };
            var response = DataSourceLoader.Load(viewData, loadOptions);

            return Ok(response);
        }


        /// <summary>
        /// Agent annual returns waiting for validation in the caller's revenue offices. ty is
        /// passed through as validTenancy.
        /// </summary>
        [HttpGet]
        [Route("annualReturns/agent/validate")]
        public IHttpActionResult GetTaxAgentAnnualReturnsForValidation(DataSourceLoadOptions loadOptions, bool ty)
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

            var validTenancy = ty;
            var viewData = _entityManager.GetTaxAgentAnnualReturnsForValidation(
                serviceUserInfo.RevenueOffices, validTenancy);

            loadOptions.PrimaryKey = new[] { "TaxAgentReferenceNumber" };
            var response = DataSourceLoader.Load(viewData, loadOptions);

            return Ok(response);
        }


        /// <summary>
        /// Employee-level rows behind one agent's annual returns, selected by rfn, yr, ty and bat,
        /// all passed to the entity manager as given.
        /// </summary>
        [HttpGet]
        [Route("annualReturns/agent/validate/details")]
        public IHttpActionResult GetTaxAgentAnnualReturnsForValidationDetails(DataSourceLoadOptions loadOptions,
            string rfn, int yr, bool ty, string bat)
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            var viewData = _entityManager.GetTaxAgentAnnualReturnsForValidationDetails(rfn, yr, ty, bat);

            loadOptions.PrimaryKey = new[] { "EmployeeReturnsId" };
            var response = DataSourceLoader.Load(viewData, loadOptions);

            return Ok(response);
        }


        /// <summary>
        /// Submits the validation outcome for agent annual returns with the caller's user info.
        /// </summary>
        [HttpPost]
        [Route("annualReturns/agent/validate/details")]
        public IHttpActionResult PostTaxAgentAnnualReturnsForValidationDetails([FromBody] AnnualReturnsInputViewModel input)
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

            if (input == null)
            {
                return BadRequest("No parameter found!");
            }

            var response = _entityManager.PostTaxAgentAnnualReturnsForValidationDetails(input, serviceUserInfo);

            return Ok(response);
        }


        //Monthly returns
        [HttpGet]
        [Route("monthlyReturns/agent/view")]
        public IHttpActionResult GetAgentMonthlyReturns(DataSourceLoadOptions loadOptions)
        {
            // Monthly counterpart of the agent annual summary, with the same caller-based filter
            // and the same grid key.
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            serviceUserInfo = GetServiceUserInfo;
            if (serviceUserInfo == null)
            {
                return BadRequest("Invalid parameters type");
            }

            var filter = new PayerSearchInput()
            {
                RevenueOffices = serviceUserInfo.RevenueOffices,
                ReferenceNumber = serviceUserInfo.ReferenceNumber,
                IsSelfServiceUser = serviceUserInfo.IsSelfServiceUser,
            };
            var filterData =
                _entityManager.GetTaxAgentMonthlyReturnsSummary(filter);

            loadOptions.PrimaryKey = new[] { "TaxAgentReferenceNumber" };
            var response = DataSourceLoader.Load(filterData, loadOptions);

            return Ok(response);
        }


        /// <summary>
        /// Employee rows of one agent's monthly returns for rfn, year yr and month mt.
        /// </summary>
        [HttpGet]
        [Route("monthlyReturns/agent/details")]
        public IHttpActionResult GetAgentMonthlyReturnsList(DataSourceLoadOptions loadOptions, string rfn, int yr , int mt)
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            var viewData = _entityManager.GetTaxAgentMonthlyReturnsDetails(rfn, yr , mt);

            loadOptions.PrimaryKey = new[] { "EmployeeReturnsId" };
            var response = DataSourceLoader.Load(viewData, loadOptions);

            return Ok(response);
        }


        /// <summary>
        /// Agent monthly returns waiting for validation in the caller's revenue offices. ty is
        /// passed through as validTenancy.
        /// </summary>
        [HttpGet]
        [Route("monthlyReturns/agent/validate")]
        public IHttpActionResult GetTaxAgentMonthlyReturnsForValidation(DataSourceLoadOptions loadOptions, bool ty)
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

            var validTenancy = ty;
            var viewData = _entityManager.GetTaxAgentMonthlyReturnsForValidation(
                serviceUserInfo.RevenueOffices, validTenancy);

            loadOptions.PrimaryKey = new[] { "TaxAgentReferenceNumber" };
            var response = DataSourceLoader.Load(viewData, loadOptions);

            return Ok(response);
        }


        /// <summary>
        /// Serves the monthly validation details route. Despite the method name, it calls the
        /// monthly entity manager method with rfn, yr, mt and ty.
        /// </summary>
        [HttpGet]
        [Route("monthlyReturns/agent/validate/details")]
        public IHttpActionResult GetTaxAgentAnnualReturnsForValidationDetails(DataSourceLoadOptions loadOptions,
            string rfn, int yr, int mt, bool ty)
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            var viewData = _entityManager.GetTaxAgentMonthlyReturnsForValidationDetails(rfn, yr, mt, ty);

            loadOptions.PrimaryKey = new[] { "EmployeeReturnsId" };
            var response = DataSourceLoader.Load(viewData, loadOptions);

            return Ok(response);
        }


        /// <summary>
        /// Submits the monthly validation outcome. It takes the same AnnualReturnsInputViewModel
        /// shape as the annual post.
        /// </summary>
        [HttpPost]
        [Route("monthlyReturns/agent/validate/details")]
        public IHttpActionResult PostTaxAgentMonthlyReturnsForValidationDetails([FromBody] AnnualReturnsInputViewModel input)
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

            if (input == null)
            {
                return BadRequest("No parameter found!");
            }

            var response = _entityManager.PostTaxAgentMonthlyReturnsForValidationDetails(input, serviceUserInfo);

            return Ok(response);
        }

        /// <summary>
        /// Ledger history of a self-employed payer rfn, keyed by LedgerId for the grid.
        /// </summary>
        [HttpGet]
        [Route("tax/history/selfEmployed")]
        public IHttpActionResult GetTaxHistoryForSelfEmployed(DataSourceLoadOptions loadOptions, string rfn)
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            var viewData = _entityManager.GetTaxHistoryForSelfEmployed(rfn);

            loadOptions.PrimaryKey = new[] { "LedgerId" };
            var response = DataSourceLoader.Load(viewData, loadOptions);

            return Ok(response);
        }


        /// <summary>
        /// Ledger history of an employed payer rfn, with the same key as the self-employed history.
        /// </summary>
        [HttpGet]
        [Route("tax/history/employed")]
        public IHttpActionResult GetTaxHistoryForEmployed(DataSourceLoadOptions loadOptions, string rfn)
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            var viewData = _entityManager.GetTaxHistoryForEmployed(rfn);

            loadOptions.PrimaryKey = new[] { "LedgerId" };
            var response = DataSourceLoader.Load(viewData, loadOptions);

            return Ok(response);
        }


        #region PAYER OBJECTION



        /// <summary>
        /// Lists a payer's assessments that can be objected to. The payer is given as a query
        /// value, and no user info is required.
        /// </summary>
        [EnableCors(origins: "*", headers: "*", methods: "*")]
        [Route("objection")]
        [HttpGet]
        public IHttpActionResult GetPayerAssessmentsForObjection(string payerRefNum)
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            var result = _entityManager.GetPayerAssessmentsForObjection(payerRefNum);

            return Ok(result);
        }


        /// <summary>
        /// Emails an approved assessment selected by assRefNum and assessmentTypeId, and returns
        /// the entity manager's result as is.
        /// </summary>
        [Route("sendAssessment")]
        [HttpGet]
        public async Task<IHttpActionResult> SendAssessmentByMailAsync(string assRefNum, string assessmentTypeId)
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            var result = await _entityManager.SendApprovedAssessmentToRecipentEmailAsync(assRefNum, assessmentTypeId);

            return Ok(result);
        }




        /// <summary>
        /// Multipart objection post. The JSON arrives in the form field "Input" (singular, unlike
        /// "Inputs" in the returns posts), and the files arrive as parts named in "FileDetails".
        /// </summary>
        [EnableCors(origins: "*", headers: "*", methods: "*")]
        [MiMimeMultipart]
        [Route("objection")]
        [HttpPost]
        public IHttpActionResult PostPayerAssessmentsForObjection()
        {

            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            var inputs = HttpContext.Current.Request.Form["Input"];
            if (inputs.IsNullOrWhiteSpace())
            {
                return BadRequest("No parameter found");
            }

            var input = inputs.FromJsonString<AssessmentObjectionDto>();

            if (input == null)
            {
                return BadRequest("No parameter found!");
            }


            serviceUserInfo = GetServiceUserInfo;
            if (serviceUserInfo == null)
            {
                return BadRequest("Invalid parameters type");
            }

            // ManageObjectionUploadedDocuments is handed over as a callback. The entity manager
            // supplies the payer reference and year that become folder names.
            var response = _entityManager.PostPayerAssessmentsForObjection(input,
                               serviceUserInfo, ManageObjectionUploadedDocuments);

            return Ok(response);
        }


        /// <summary>
        /// Saves the objection file parts named in the "FileDetails" JSON string list and returns
        /// their virtual paths. A missing or empty list gives an empty result.
        /// </summary>
        public List<string> ManageObjectionUploadedDocuments(string payerReferenceNo, int year)
        {
            var httpRequest = HttpContext.Current.Request;
            var supportFilesLocation = new List<string>();

            var fileDetails = httpRequest.Form["FileDetails"];
            if (fileDetails.IsNullOrWhiteSpace())
            {
                return supportFilesLocation;
            }

            var domainFileDetails = JsonConvert.DeserializeObject<List<string>>(fileDetails);
            if (domainFileDetails == null || !domainFileDetails.Any())
            {
                return supportFilesLocation;
            }

            CyveNoLog.Log.Debug(domainFileDetails);

            var uploadPath = CyveNoConfigs.DocumentTemplate.UploadAssessmentObjections;
            var requestDate = DateTime.Now;
            foreach (var details in domainFileDetails)
            {
                // Each list entry is a form part name. Entries with no matching part, or with an
                // empty part, are skipped.
                var postedFile = HttpContext.Current.Request.Files[details];
                if (postedFile != null && postedFile.ContentLength > 0)
                {
                    var uploadedFileName = postedFile.FileName;
                    if (!uploadedFileName.IsNullOrWhiteSpace())
                    {
                        // The name is the timestamp, then the value of
                        // RandomHelper.GenerateNumber(5), then the uploaded file name with any
                        // directory part removed.
                        var generateFileName =
                            $"{requestDate:yy-MM-dd HH-mm-ss}_{RandomHelper.GenerateNumber(5)}_{Path.GetFileName(uploadedFileName)}";
                        // The objection layout is root/merchant/payer reference/year/name, which
                        // differs from the Guid folders used by the returns uploads.
                        var vdir = $"{uploadPath.EnsureEndsWith('/')}{_merchantCode}/{payerReferenceNo}/{year}/{generateFileName}";
                        var filePath = System.Web.HttpContext.Current.Server.MapPath(vdir);
                        filePath.EnsureDirectoryExists();
                        CyveNoCoreHelper.SaveBytesToFile(postedFile.InputStream.ToByteArray(), filePath);

                        supportFilesLocation.Add(vdir);
                    }
                }
            }

            return supportFilesLocation;
        }


        #endregion PAYER OBJECTION


        #region SELF SERVICE OBJECTION

        /// <summary>
        /// Self-service objection post that carries everything in request headers. "Input" holds
        /// the objection JSON and "UserInfo" holds the caller JSON. It does not touch the inherited
        /// serviceUserInfo field.
        /// </summary>
        [EnableCors(origins: "*", headers: "*", methods: "*")]
        [Route("sendSelfServiceAssessmentForObjection")]
        [HttpPost]
        public IHttpActionResult SendSelfPostPayerAssessmentsForObjection()
        {

            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            var inputs = SessionNullChecker.ObjectToString(HttpContext.Current.Request.Headers["Input"]);

            if (inputs.IsNullOrWhiteSpace())
            {
                return BadRequest("No parameter found");
            }

            var input = JsonConvert.DeserializeObject<AssessmentObjectionDto>(inputs);

            if (input == null)
            {
                return BadRequest("No parameter found!");
            }

            var UserInfo = SessionNullChecker.ObjectToString(HttpContext.Current.Request.Headers["UserInfo"]);

            if (UserInfo.IsNullOrWhiteSpace())
            {
                return BadRequest("No parameter found");
            }

            // The deserialized header user is passed to the entity manager directly, and no
            // GetServiceUserInfo lookup is made.
            var ServiceUserInfo = JsonConvert.DeserializeObject<ServiceUserInfo>(UserInfo);

            if (ServiceUserInfo == null)
            {
                return BadRequest("No parameter found!");
            }
            // Uses the header-based callback ManageObjectionUploadedDocumentsForSelfServices,
            // which reads "FileDetails" from the headers rather than from a form.
            var response = _entityManager.PostPayerAssessmentsForObjection(input, ServiceUserInfo,
                                     ManageObjectionUploadedDocumentsForSelfServices);

            CyveNoLog.Log.InfoFormat("Send Assessments For Objection For Self Service User.");
            return Ok(response);
        }


        /// <summary>
        /// Reads the "FileDetails" header as a JSON list of ResponseWithFile entries. For each
        /// entry with a positive Length and a file name, it builds the objection path, calls
        /// EnsureDirectoryExists and returns the virtual path. A missing or empty list gives an
        /// empty result.
        /// </summary>
        public List<string> ManageObjectionUploadedDocumentsForSelfServices(string payerReferenceNo, int year)
        {
            var httpRequest = HttpContext.Current.Request;
            var supportFilesLocation = new List<string>();

            var fileDetails = httpRequest.Headers["FileDetails"];
            if (fileDetails.IsNullOrWhiteSpace())
            {
                return supportFilesLocation;
            }

            var domainFileDetails = JsonConvert.DeserializeObject<List<ResponseWithFile>>(fileDetails);
            if (domainFileDetails == null || !domainFileDetails.Any())
            {
                return supportFilesLocation;
            }

            CyveNoLog.Log.Debug(domainFileDetails);

            var uploadPath = CyveNoConfigs.DocumentTemplate.UploadAssessmentObjections;
            var requestDate = DateTime.Now;
            foreach (var details in domainFileDetails)
            {
                ResponseWithFile postedFile = details;
                if (postedFile != null && postedFile.Length > 0)
                {
                    var uploadedFileName = postedFile.FileName;
                    if (!uploadedFileName.IsNullOrWhiteSpace())
                    {
                        var generateFileName =
                            $"{requestDate:yy-MM-dd HH-mm-ss}_{RandomHelper.GenerateNumber(5)}_{Path.GetFileName(uploadedFileName)}";
                        var vdir = $"{uploadPath.EnsureEndsWith('/')}{_merchantCode}/{payerReferenceNo}/{year}/{generateFileName}";
                        var filePath = System.Web.HttpContext.Current.Server.MapPath(vdir);
                        filePath.EnsureDirectoryExists();

                        supportFilesLocation.Add(vdir);
                    }
                }
            }

            return supportFilesLocation;
        }



        /// <summary>
        /// Header-based variant that reads SupportingDocumntParameterDto entries and uses
        /// SupportDocPathName as the file name. Unlike the other callbacks, it returns null, not an
        /// empty list, when the header is absent or the list is empty.
        /// </summary>
        public List<string> ManageObjectionUploadedDocumentsForSelfService(string payerReferenceNo, int year)
        {
            var httpRequest = HttpContext.Current.Request;
            var supportFilesLocation = new List<string>();

            var fileDetails = httpRequest.Headers["FileDetails"];
            if (fileDetails == null)
            {
                return null;
            }

            var domainFileDetails = JsonConvert.DeserializeObject<List<SupportingDocumntParameterDto>>(fileDetails);
            if (domainFileDetails == null || !domainFileDetails.Any())
            {
                return null;
            }

            CyveNoLog.Log.Debug(domainFileDetails);

            var uploadPath = CyveNoConfigs.DocumentTemplate.UploadAssessmentObjections;
            var requestDate = DateTime.Now;
            foreach (var details in domainFileDetails)
            {
                if (details != null)
                {
                    var uploadedFileName = details.SupportDocPathName;
                    if (!uploadedFileName.IsNullOrWhiteSpace())
                    {
                        var generateFileName =
                            $"{requestDate:yy-MM-dd HH-mm-ss}_{RandomHelper.GenerateNumber(5)}_{Path.GetFileName(uploadedFileName)}";
                        var vdir = $"{uploadPath.EnsureEndsWith('/')}{_merchantCode}/{payerReferenceNo}/{year}/{generateFileName}";
                        var filePath = System.Web.HttpContext.Current.Server.MapPath(vdir);
                        filePath.EnsureDirectoryExists();
                        var bytes = System.Text.Encoding.ASCII.GetBytes(details.SupportDocFileType);

                        supportFilesLocation.Add(vdir);
                    }
                }
            }

            return supportFilesLocation;
        }

        #endregion SELF SERVICE OBJECTION

        /// <summary>
        /// Objections visible to the caller, keyed by ObjectionId for the grid.
        /// </summary>
        [HttpGet]
        [Route("objection/view")]
        public IHttpActionResult GetPayerAssessmentsForObjection(DataSourceLoadOptions loadOptions)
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

            var viewData = _entityManager.GetAssessmentObjectionsForView(serviceUserInfo);

            loadOptions.PrimaryKey = new[] { "ObjectionId" };
            var response = DataSourceLoader.Load(viewData, loadOptions);

            return Ok(response);
        }


        /// <summary>
        /// Objections waiting for validation for the caller. ty is passed through as validTenancy.
        /// </summary>
        [HttpGet]
        [Route("objection/validate")]
        public IHttpActionResult GetAssessmentObjections(DataSourceLoadOptions loadOptions, bool ty)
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

            var validTenancy = ty;
            var viewData = _entityManager.GetAssessmentObjectionValidate(serviceUserInfo, validTenancy);

            loadOptions.PrimaryKey = new[] { "ObjectionId" };
            var response = DataSourceLoader.Load(viewData, loadOptions);

            return Ok(response);
        }


        /// <summary>
        /// Submits an objection validation decision with the caller's user info. A null body gives
        /// 400 only after the user check.
        /// </summary>
        [HttpPost]
        [Route("objection/validate/details")]
        public IHttpActionResult PostAssessmentObjectionValidateDetails([FromBody] AssessmentObjecttionDetailsApprovalDto input)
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

            if (input == null)
            {
                return BadRequest("No parameter found!");
            }

            var response = _entityManager.PostAssessmentObjectionValidateDetails(input, serviceUserInfo);

            return Ok(response);
        }


        #region INCOME SOURCE


        /// <summary>
        /// Prepares the income source form. It stops early if an assessment already exists for prn,
        /// pi and classifyId, or if the payer has no JTB TIN. Otherwise it returns the lookups
        /// together with the classification items.
        /// </summary>
        [HttpGet]
        [Route("incomeSource/classify")]
        public IHttpActionResult GetIncomeSourceClassification(int classifyId, string prn, int pi)
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            var returnObj = new CyveNoResponse<IncomeSourceClassResponse>();

            // The existing-assessment reply sets only the message. ResponseObject stays null and
            // Status keeps its default.
            var assessmentExist = _entityManager.IsPayerAssessmentExist(prn, pi, classifyId);
            if (assessmentExist)
            {
                returnObj.StatusMessage = "Assessment already exist for this payer";
                return Ok(returnObj);
            }


            // Runs before PayerHasJtbTin, so a payer found only in the remote registration data is
            // registered locally first. Its result is not checked here.
            var responseResults = HandlePayerLocalization("", _merchantCode, prn);


            // Global.Configs.IsJtbValidationRequired is passed in, so whether the TIN is enforced
            // depends on configuration.
            var hasTin = _entityManager.PayerHasJtbTin(prn, Global.Configs.IsJtbValidationRequired);
            if (hasTin is false)
            {
                returnObj.StatusMessage = "Payer does not have Joint Tax Board TIN (JTB TIN). Kindly provide a valid one to continue or contact support team.";
                return Ok(returnObj);
            }

            var lookUps = _entityManager.GetTaxPayerReturnsItems();

            IEnumerable<IncomeSourceClassifyItem> viewData =
                _entityManager.GetIncomeSourceClassification(classifyId);

            returnObj.ResponseObject = new IncomeSourceClassResponse()
            {
                LookUp = lookUps,
                IncomeSourceClass = viewData
            };

            // Status becomes true only once both the lookups and the classification items are set.
            returnObj.Status = true;

            return Ok(returnObj);
        }

        /// <summary>
        /// Pairs the generic lookups with the classification items so that
        /// GetIncomeSourceClassification returns both in one ResponseObject.
        /// </summary>
        public class IncomeSourceClassResponse
        {
            public GenericLookUps LookUp { get; set; }

            public IEnumerable<IncomeSourceClassifyItem> IncomeSourceClass { get; set; }
        }

        #endregion INCOME SOURCE


        #region NEW DISPLAY VALIDATION IMPLEMENTATION


        /// <summary>
        /// Summary of a payer's assessments for the validation step chosen by tt, scoped by the
        /// caller's user info.
        /// </summary>
        [HttpGet]
        [Route("assessment/details/summary")]
        public IHttpActionResult GetAssessmentDisplaySummary(string payerReferenceNumber, int tt)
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

            var validationTarget = (AssessmentValidationTranStatus)tt;
            var response = _entityManager.GetAssessmentDisplayForValidation(payerReferenceNumber, validationTarget, serviceUserInfo);
            return Ok(response);
        }


        /// <summary>
        /// One assessment's display details for validation. ai is used as the long assessment id,
        /// and tt is cast to the validation step.
        /// </summary>
        [HttpGet]
        [Route("assessment/details/display")]
        public IHttpActionResult GetAssessmentDisplayDetailsForValidation(string payerReferenceNumber, int tt, long ai)
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            var validationTarget = (AssessmentValidationTranStatus)tt;
            long assessmentId = ai;
            var response = _entityManager.GetAssessmentDisplayDetailsForValidation(
                payerReferenceNumber, assessmentId, validationTarget);

            return Ok(response);
        }


        /// <summary>
        /// Posts a display-level validation decision. The PFN and TT headers are required as in
        /// PostAssessmentDetails, and CalculateTax is passed so the entity manager can recompute
        /// tax.
        /// </summary>
        [HttpPost]
        [Route("assessment/details/display")]
        public IHttpActionResult PostAssessmentDisplayDetailsForValidation([FromBody] AssessmentDisplayDetailsResponse input)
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

            if (input == null)
            {
                return BadRequest("No parameter found!");
            }

            var payerReferenceNo = Request.GetHeaderValue<string>("PFN");
            if (payerReferenceNo.IsNullOrWhiteSpace())
            {
                return BadRequest("Invalid parameters type 1");
            }

            if (!Request.Headers.Contains("TT"))
                return BadRequest("Invalid parameters type 2");

            var validationTarget = (AssessmentValidationTranStatus)Request.GetHeaderValue<int>("TT");

            var response = _entityManager.PostAssessmentDisplayDetailsForValidation(input, payerReferenceNo,
                validationTarget, serviceUserInfo, CalculateTax);

            //Send Notification if assessment was successfully approved
            if (response.Status && validationTarget == AssessmentValidationTranStatus.Approved && response.ResponseObject != Guid.Empty)
            {
                // Here ResponseObject is a single Guid, and the notice is enqueued only when it is
                // not Guid.Empty and the step is Approved.
                BackgroundJob.Enqueue<CyveNoServiceManager>(x => x.SendAssessmentNotice(_merchantCode, response.ReferenceNumber, response.ResponseObject));
            }

            return Ok(response);
        }

        /// <summary>
        /// Matches the (income, period) to decimal callback shape that
        /// PostAssessmentDisplayDetailsForValidation expects. A new CyveNoServiceManager is created
        /// on every call.
        /// </summary>
        public decimal CalculateTax(decimal income, int period)
        {
            var apiSvcM = new CyveNoServiceManager();
            return apiSvcM.CalculateTax(income, period);
        }



        #endregion NEW DISPLAY VALIDATION IMPLEMENTATION

        #region SELF SERVICE EMPLOYMENT INCOME

        /// <summary>
        /// Employee returns details for one pf and year. No user info is required.
        /// </summary>
        [HttpGet]
        [Route("assessment/employmentReturns")]
        public IHttpActionResult GetEmployeeReturnInformation(string pf, int year)
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }


            CyveNoLog.Log.DebugFormat("PF={pf} AND Year = {year}", pf, year);
            CyveNoResponse<TaxReturnsEmployeeDetails> response =
                _entityManager.GetTaxReturnsEmployeeDetails(pf, year);
            return Ok(response);
        }


        /// <summary>
        /// Assessment record for a payer and fiscal period, passed to the entity manager unchecked
        /// and returned as is.
        /// </summary>
        [HttpGet]
        [Route("getAssessmentRecord")]
        public async Task<IHttpActionResult> GetAssessmentRecord(string taxPayerReferenceNumber, string TaxFiscalPeriod)
        {

            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            CyveNoLog.Log.DebugFormat("TaxPayerReferenceNumber={taxPayerReferenceNumber} AND TaxFiscalPeriod = {TaxFiscalPeriod}", taxPayerReferenceNumber, TaxFiscalPeriod);
            var response = await _entityManager.GetAssessmentRecord(taxPayerReferenceNumber, TaxFiscalPeriod);
            return Ok(response);
        }


        /// <summary>
        /// Fiscal period for a tax year string, returned as the entity manager gives it.
        /// </summary>
        [HttpGet]
        [Route("getFiscalPeriodByYear")]
        public async Task<IHttpActionResult> GetFiscalPeriodByYear(string taxYear)
        {

            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }


            CyveNoLog.Log.DebugFormat("TaxYear={taxYear}", taxYear);
            var response = await _entityManager.GetFiscalPeriodByYear(taxYear);
            return Ok(response);
        }

        /// <summary>
        /// User info for a self-service role id, returned as the entity manager gives it.
        /// </summary>
        [HttpGet]
        [Route("getCyvenoUserInfo")]
        public async Task<IHttpActionResult> GetCyvenoUserInfo(int selfServiceRoleId)
        {

            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }


            CyveNoLog.Log.DebugFormat("SelfServiceRoleId={selfServiceRoleId}", selfServiceRoleId);
            var response = await _entityManager.GetCyvenoUserInfo(selfServiceRoleId);
            return Ok(response);
        }
        #endregion SELF SERVICE EMPLOYMENT INCOME

        #region TAX PAYERS EMPLOYMENT INCOME

        /// <summary>
        /// Like GetEmployeeReturnInformation, but it returns a list of TaxReturnsEmployeeDetails
        /// for pf and year instead of one record.
        /// </summary>
        [EnableCors(origins: "*", headers: "*", methods: "*")]
        [HttpGet]
        [Route("assessment/AllEmploymentReturns")]
        public IHttpActionResult GetAllEmployeeReturnInformation(string pf, int year)
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            CyveNoLog.Log.DebugFormat("PF={pf} AND Year = {year}", pf, year);
            CyveNoResponse<List<TaxReturnsEmployeeDetails>> response =
                _entityManager.GetAllTaxReturnsEmployeeDetails(pf, year);

            return Ok(response);
        }
        #endregion TAX PAYERS EMPLOYMENT INCOME

        /// <summary>
        /// Returns ResponseData directly rather than an IHttpActionResult, so a failed merchant
        /// check still goes out as HTTP 200, with StatusCode "-1" and a null record.
        /// </summary>
        [EnableCors(origins: "*", headers: "*", methods: "*")]
        [HttpGet]
        [Route("getTaxFilingInfoStatus")]
        public ResponseData<TaxFilingStatusDto> GetTaxFilingInfoStatus(string payerUtin, int? assessmentYear = null)
        {
            ResponseData<TaxFilingStatusDto> returnResponse = new ResponseData<TaxFilingStatusDto>();

            if (!ValidateMerchant())
            {
                returnResponse.StatusCode = "-1";
                returnResponse.StatusMessage = "Invalid parameters";
                returnResponse.RecordResponseObject = null;

                return returnResponse;
            }
            else
            {
                returnResponse = _entityManager.GetTaxFilingInfoStatus(payerUtin, assessmentYear);
            }

            return returnResponse;
        }




        /// <summary>
        /// Same direct-return pattern as GetTaxFilingInfoStatus. A failed merchant check gives HTTP
        /// 200 with StatusCode "-1". Otherwise the entity manager's objection summary and details
        /// for taxPayerRefNo are returned.
        /// </summary>
        [EnableCors(origins: "*", headers: "*", methods: "*")]
        [HttpGet]
        [Route("getAssessmentObjections")]
        public ResponseData<AssessmentObjectionSummaryAndDetailsDto> GetAssessmentObjections(string taxPayerRefNo)
        {
            ResponseData<AssessmentObjectionSummaryAndDetailsDto> returnResponse = new ResponseData<AssessmentObjectionSummaryAndDetailsDto>();

            if (!ValidateMerchant())
            {
                returnResponse.StatusCode = "-1";
                returnResponse.StatusMessage = "Invalid parameters";
                returnResponse.RecordResponseObject = null;

                return returnResponse;
            }
            else
            {
                returnResponse = _entityManager.GetAssessmentObjections(taxPayerRefNo);
            }

            return returnResponse;


        }

        #region Private Methods

        /// <summary>
        /// Resolves a payer to a local reference number. A local record with a UTIN wins. Otherwise
        /// the payer is fetched from remote registration data and registered or updated locally.
        /// Status false means neither source found the payer. On success, ResponseObject holds the
        /// reference number.
        /// </summary>
        private CyveNoResponse HandlePayerLocalization(string payerUtin, string merchantCode, string taxPayerReferenceNumber = "", string createdBy = null)
        {
            var payloadData = new List<string>();

            // The reference number takes priority. Given both "R1" and UTIN "U1", the payload is
            // ["R1"].
            if (!string.IsNullOrWhiteSpace(taxPayerReferenceNumber))
                payloadData = new List<string> { taxPayerReferenceNumber };
            
            // The UTIN is used only when no reference number is given. If both are blank, the
            // payload stays empty and is still sent to both lookups.
            if (string.IsNullOrWhiteSpace(taxPayerReferenceNumber) && !string.IsNullOrWhiteSpace(payerUtin))
                payloadData = new List<string> { payerUtin };
            

            var apiResponse = new CyveNoResponse { Status = true };

            // Only the first TaxPayerExist result is considered.
            var taxPayer = _entityManager.TaxPayerExist(payloadData).FirstOrDefault();

            // A local record counts only if it has a non-blank PayerUtin. A local record without
            // one falls through to the remote fetch and registration.
            if (taxPayer?.ResponseObject is not null && !string.IsNullOrWhiteSpace(taxPayer.ResponseObject.PayerUtin))
            {
                apiResponse.ResponseObject = taxPayer.ResponseObject.TaxPayerReferenceNumber;
                return apiResponse;
            }

            var apiSvcM = new CyveNoServiceManager();
            // Fetches with the inherited _merchantCode.
            var taxPayerResults = apiSvcM.GetPayerRegistrationData(_merchantCode, payloadData);

            // Keeps only successful remote results. When none succeed, the reply is Status false
            // with "Unable to retrieve payer information".
            var taxPayers = taxPayerResults.Where(x => x.Status).Select(x => x.ResponseObject).ToList();
            if (!taxPayers.Any())
            {
                apiResponse.Status = false;
                apiResponse.StatusMessage = "Unable to retrieve payer information";
                return apiResponse;
            }

            if (string.IsNullOrWhiteSpace(createdBy))
            {
                var currentUserInfo = GetServiceUserInfo;
                // Callers that pass no createdBy, such as the high-net-worth update and the income
                // source lookup, record registrations as "System Admin".
                createdBy = "System Admin";
            }

            // Registers or updates every fetched payer. The registration response replaces
            // apiResponse, so its Status is what callers see.
            apiResponse = _entityManager.RegisterOrUpdateTaxPayers(taxPayers, createdBy);
            // ResponseObject is always set to the first fetched payer's reference number, whatever
            // Status the registration returned.
            apiResponse.ResponseObject = taxPayers.First().TaxPayerReferenceNumber.ToString();

            return apiResponse;
        }
        #endregion


        /// <summary>
        /// Shape of each entry in the "FileDetails" header read by
        /// ManageObjectionUploadedDocumentsForSelfService. All three values arrive as strings.
        /// </summary>
        public class SupportingDocumntParameterDto
        {
            public string SupportDocFileType { get; set; }

            public string SupportDocPathName { get; set; }

            public string SupportDocFileSize { get; set; }

        }

        /// <summary>
        /// Shape of each entry in the "FileDetails" header read by
        /// ManageObjectionUploadedDocumentsForSelfServices. BaseStream and InputStream are of the
        /// abstract type Stream, so the header JSON must leave them out or set them to null for
        /// Newtonsoft to build the object.
        /// </summary>
        public class ResponseWithFile
        {
            public Stream BaseStream { get; set; }

            public long BaseStreamOffset { get; set; }

            /// <summary>
            /// Only entries with Length greater than zero are taken as files.
            /// </summary>
            public long Length { get; set; }

            public string Name { get; set; }

            /// <summary>
            /// The name used to build the stored file name; a blank value skips the entry.
            /// </summary>
            public string FileName { get; set; }

            public Stream InputStream { get; set; }

            public string ContentType { get; set; }

            public string ContentDisposition { get; set; }
        }
    }
}
