/*
 * Serves a Web API for tax payers and agents: listing them, looking them up locally or from a
 * remote registration service, importing ("localising") them with a chosen revenue office, editing
 * single fields, and storing profile photos. Every action except GetHome rejects the request with
 * 400 when ValidateMerchant fails. Many actions then also need GetServiceUserInfo to be non-null.
 * List actions give a query or list to DevExtreme's DataSourceLoader with a primary key set, so
 * client grids can filter, sort and page. Writes and lookups go through the shared _entityManager,
 * scoped by _merchantCode.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using System.Web;
using System.Web.Http;
using System.Web.Http.Cors;
using DevExtreme.AspNet.Data;
using DevExtreme.AspNet.Data.ResponseModel;
using GalriNo.Collections.Extensions;
using GalriNo.Domain;
using GalriNo.Extensions;
using GalriNo.IO.Extensions;
using GalriNo.Utilities;
using GalriNo.WebApi.Clients;
using CyveNo.Core;
using CyveNo.Core.Domain;
using CyveNo.Core.Domain.Dto;
using CyveNo.Core.Domain.ViewModel;
using CyveNo.Core.Extensions;
using CyveNo.Core.Logging;
using CyveNo.Data;
using CyveNo.Models;
using CyveNo.Registration;

namespace CyveNo.Controllers
{
    /// <summary>
    /// Every route below is relative to this prefix, so for example payerList is served at
    /// api/registration/payerList.
    /// </summary>
    [RoutePrefix("api/registration")]
    public class RegistrationController : BaseController
    {
        
        [HttpGet]
        [Route("home")]
        public IHttpActionResult GetHome()
        {
            // The validation result is only reported in the text, not used as a gate, so this
            // endpoint answers 200 even for an invalid merchant.
            var validateMerchant = ValidateMerchant();

            // The F format gives the full long date and time, followed by the merchant code and
            // True or False.
            return Ok($"{DateTime.Now:F} for {_merchantCode} is {validateMerchant}");
        }

        //  query params: https://top.devexpress.com/helpdeskProvider/Knowledgebase/Article/View/1839/0/query-parameters-used-by-devextreme-jquery-components
        [Route("payerList")]
        [HttpGet]
        public IHttpActionResult GetPayerList(DataSourceLoadOptions loadOptions, int pt = 0, bool isActiveOnly = true,
            bool exemptPayerWithoutRevenueOffice = true)
        {
            // Merchant validation runs before anything else, so an invalid merchant never reaches
            // the service user lookup or the database.
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            // The service user's revenue offices scope the payer query, so without this context
            // there is nothing to filter by and the request is refused.
            var serviceUserInfo = GetServiceUserInfo;
            if (serviceUserInfo == null)
            {
                return BadRequest("Invalid parameters type");
            }

            PayerType? payerType = null;
            // A pt of zero or less leaves payerType null, meaning no type filter. Any positive
            // value is cast directly, so pt=2 becomes (PayerType)2 even if no enum member has that
            // value.
            if (pt > 0)
            {
                payerType = (PayerType)pt;
            }

            var payers = _entityManager.GetTaxPayers(serviceUserInfo.RevenueOffices, payerType, isActiveOnly,
                exemptPayerWithoutRevenueOffice);

            // The key must be set before loading because paging via primary key orders and slices
            // the rows by TaxPayerReferenceNumber.
            loadOptions.PrimaryKey = new[] { "TaxPayerReferenceNumber" };
            loadOptions.PaginateViaPrimaryKey = true;

            // AsNoTracking keeps the read-only rows out of the EF change tracker. The loader
            // applies the grid's filter, sort and paging to the query itself.
            var result = DataSourceLoader.Load(payers.AsNoTracking(), loadOptions);
            return Ok(result);
        }

        [Route("agentList")]
        [HttpGet]
        public IHttpActionResult GetAgentList(DataSourceLoadOptions loadOptions, bool isActiveOnly = true)
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }


            // Assigns the shared serviceUserInfo member rather than a local, so later code in this
            // request reads the same value.
            serviceUserInfo = GetServiceUserInfo;
            if (serviceUserInfo == null)
            {
                return BadRequest("Invalid parameters type");
            }


            // The service user is turned into a search input; the true argument is passed as given
            // to MapToPayerSearchInput.
            var payerSearchInput = serviceUserInfo.MapToPayerSearchInput(true);
            // ToList runs the query now, so the DevExtreme filtering and paging below work in
            // memory on every matching agent.
            var agents = _entityManager.GetTaxAgents(payerSearchInput, isActiveOnly).ToList();

            loadOptions.PrimaryKey = new[] { "TaxAgentReferenceNumber" };
            try
            {
                // If the loader throws, for example on a filter it cannot apply, the catch returns
                // the whole unpaged list with 200 instead of an error.
                var result = DataSourceLoader.Load(agents, loadOptions);
                return Ok(result);
            }
            catch (Exception)
            {
                return Ok(agents);
            }
        }

        [HttpGet]
        [Route("agent/payers")]
        public IHttpActionResult TaxAgentPayerList(DataSourceLoadOptions loadOptions, string referenceNumber = null)
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            // Unlike the other lists, no service user check is made here; a null referenceNumber
            // is passed through unchanged to GeTaxAgentPayers.
            var payers = _entityManager.GeTaxAgentPayers(referenceNumber);

            loadOptions.PrimaryKey = new[] { "TaxPayerReferenceNumber" };

            var result = DataSourceLoader.Load(payers, loadOptions);
            return Ok(result);
        }

        [HttpGet]
        [Route("country")]
        public IHttpActionResult GetCountry(DataSourceLoadOptions loadOptions)
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            var rawValue = _entityManager.GetCountry();

            // Lookup rows are keyed by their Value column so the grid can identify selected items.
            loadOptions.PrimaryKey = new[] { "Value" };

            var result = DataSourceLoader.Load(rawValue, loadOptions);
            return Ok(result);
        }

        [HttpGet]
        [Route("incomeSource")]
        public IHttpActionResult GetIncomeSource(DataSourceLoadOptions loadOptions)
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            var rawValue = _entityManager.GetIncomeSource();

            loadOptions.PrimaryKey = new[] { "Value" };

            var result = DataSourceLoader.Load(rawValue, loadOptions);
            return Ok(result);
        }

        [HttpGet]
        [Route("dependencyNature")]
        public IHttpActionResult GetDependentRelativeNature()
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            // Returns every Relationship lookup item directly, without DevExtreme load options.
            return Ok(_entityManager.GetGenericLookupItems(GenericLookupTypeEnum.Relationship));
        }

        [Route("getPayerData/External")]
        [HttpGet]
        public IHttpActionResult GetPayerData(string payerUtin)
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

            // The collection expression sends a one-item list. The result is filtered back to the
            // entry whose ReferenceNumber equals the requested UTIN, so an entry for any other
            // number is ignored.
            var cyveNoResponse = new CyveNo.Service.CyveNoServiceManager().GetPayerRegistrationData(_merchantCode, [payerUtin], false)
                .FirstOrDefault(x => x.ReferenceNumber == payerUtin);

            // When no matching entry comes back, a response carrying only an error message is
            // returned, still with HTTP 200.
            cyveNoResponse ??= new CyveNoResponse<TaxPayerDto>
                { StatusMessage = "Error retrieving payer information" };
            return Ok(cyveNoResponse);
        }

        [Route("localise/payers")]
        [HttpPost]
        public IHttpActionResult PostLocalisePayer([FromBody] List<TaxPayerLocalise> localisePayers)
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

            // An empty or missing batch is rejected before any local or remote lookup is made.
            if (localisePayers == null || !localisePayers.Any())
            {
                return BadRequest("No parameter found!");
            }

            // Checks all requested UTINs against local payers in one call. If any already exists,
            // the whole batch is refused: with three UTINs of which one exists, nothing is
            // registered and the message names only that one.
            var deposit = _entityManager.TaxPayerExist(localisePayers.Select(x => x.PayerUtin).ToList());
            if (deposit.Any(x => x.Status))
            {
                // Each existing entry is shown as "PayerName to RevenueOfficeName", and the
                // entries are joined with a comma and space.
                var exists = deposit.Where(x => x.Status)
                    .Select(x => x.ResponseObject)
                    .Select(x => $"{x.PayerName} to {x.RevenueOfficeName}");
                var data = new CyveNoResponse
                {
                    StatusMessage = $"Payer already localised: {exists.JoinAsString(", ")}"
                };

                return Ok(data);
            }



            // Fetches remote registration data for the whole batch at once. Entries whose Status
            // is false are dropped by the filter below, without any message.
            var response = new CyveNo.Service.CyveNoServiceManager()
                .GetPayerRegistrationData(_merchantCode, localisePayers.Select(x => x.PayerUtin).ToList(), false);

            //payers to create or update
            var payers = response.Where(x => x.Status).Select(x => x.ResponseObject).ToList();

            //setting local properties here
            foreach (var payer in payers)
            {
                // Matches each fetched payer back to its request entry by UTIN so the requested
                // revenue office can be applied. A fetched payer with no match keeps its remote
                // values.
                var local = localisePayers.FirstOrDefault(x => x.PayerUtin == payer.PayerUtin);
                if (local == null)
                {
                    continue;
                }

                payer.RevenueOfficeId = local.RevenueOffice;
            }

            // Records who made the change as "Fullname<Username>"; for Fullname A and Username b
            // this is "A<b>".
            var svResponse = _entityManager.RegisterOrUpdateTaxPayers(payers,
                $"{serviceUserInfo.Fullname}<{serviceUserInfo.Username}>");

            return Ok(svResponse);
        }

        [Route("viewPayer/editable")]
        [HttpPost]
        public async Task<IHttpActionResult> PostViewPayerEditableAsync(
            [FromBody] TaxPayerEditableField field)
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            // Both the field name and the primary key of the payer must be non-blank; field.Pk
            // identifies the record to update.
            if (field == null || string.IsNullOrWhiteSpace(field.Name) || string.IsNullOrWhiteSpace(field.Pk))
            {
                return BadRequest("No parameter found!");
            }

            var svResponse = await _entityManager.PostTaxPayerFieldUpdateAsync(field);
            // A failed update is turned into 400 with only the status message, while success
            // returns the full response object.
            if (svResponse.Status == false)
            {
                return BadRequest(svResponse.StatusMessage);
            }

            return Ok(svResponse);
        }

        [EnableCors("*", "*", "*")]
        [Route("picture/upload")]
        [HttpPost]
        public IHttpActionResult PostPictureUpload()
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            // Only multipart form posts are accepted, since the file and the pk value are read
            // from the form fields below.
            if (!Request.Content.IsMimeMultipartContent())
            {
                return StatusCode(HttpStatusCode.UnsupportedMediaType);
            }

            var httpRequest = HttpContext.Current.Request;
            // The file must arrive under the form key PK_UploadedImage and must have at least one
            // byte.
            var uploadedImage = httpRequest.Files["PK_UploadedImage"];
            if (uploadedImage == null || uploadedImage.ContentLength <= 0)
            {
                return BadRequest("No parameter found!");
            }

            string taxPayerReferenceNumber = httpRequest.Form["pk"];
            // The && short-circuits, so the database existence check only runs for a non-blank pk.
            bool exist = !string.IsNullOrWhiteSpace(taxPayerReferenceNumber) &&
                         _entityManager.TaxPayerExistOnly(taxPayerReferenceNumber);
            if (!exist)
            {
                return BadRequest("No payer parameter found");
            }

            //get extension
            string name = uploadedImage.FileName;
            if (string.IsNullOrWhiteSpace(name))
            {
                return StatusCode(HttpStatusCode.Forbidden);
            }

            // The MIME type is derived from the file name, not from the file's bytes. For example
            // photo.jpg maps to image/jpeg and passes, while logo.svg maps to image/svg+xml and is
            // refused because it contains svg.
            string extension = System.IO.Path.GetExtension(name);
            string mimeType = MimeMapping.GetMimeMapping(name);
            if (string.IsNullOrEmpty(extension) ||
                !mimeType.StartsWith("image/", StringComparison.OrdinalIgnoreCase) ||
                mimeType.IndexOf("svg", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                return StatusCode(HttpStatusCode.UnsupportedMediaType);
            }

            // The file name is the payer reference number plus the uploaded extension, inside a
            // folder per merchant: merchant M1, pk TP9 and .png give M1/TP9.png.
            string relativePath = $"{_merchantCode}/{taxPayerReferenceNumber}{extension}";
            string imageFolderPath = CyveNoConfigs.ImageFolderPath;
            // The configured folder is mapped to a physical server path, and the parent directory
            // is created before writing.
            string filePath = System.IO.Path.Combine(HttpContext.Current.Server.MapPath(imageFolderPath), relativePath);
            filePath.EnsureDirectoryExists();

            // The whole upload stream is read into memory as a byte array before it is saved.
            CyveNoCoreHelper.SaveBytesToFile(uploadedImage.InputStream.ToByteArray(), filePath);
            // The URL is built by plain concatenation, so it has a separator between folder and
            // merchant code only if ImageFolderPath ends with one.
            var relativePictureUrl = $"{imageFolderPath}{relativePath}";
            return Ok(_entityManager.PostPictureUpload(taxPayerReferenceNumber, relativePictureUrl));
        }

        [EnableCors("*", "*", "*")]
        [Route("selfservice/picture/upload")]
        [HttpPost]
        public IHttpActionResult PostSelfServicePictureUpload()
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            if (!Request.Content.IsMimeMultipartContent())
            {
                return StatusCode(HttpStatusCode.UnsupportedMediaType);
            }

            var httpRequest = HttpContext.Current.Request;
            var uploadedImage = httpRequest.Files["PK_UploadedImage"];

            if (uploadedImage == null || uploadedImage.ContentLength <= 0)
            {
                return BadRequest("No Image parameter found!");
            }

            // Self-service uploads must also send PK_UploadedImage_Type, because the extension
            // comes from that value rather than from the file name.
            var imageTypeStringValue = httpRequest.Form["PK_UploadedImage_Type"];
            if (string.IsNullOrEmpty(imageTypeStringValue))
            {
                return BadRequest("No Image Type parameter found!");
            }

            string taxPayerReferenceNumber = httpRequest.Form["pk"];
            bool exist = !string.IsNullOrWhiteSpace(taxPayerReferenceNumber) &&
                         _entityManager.TaxPayerExistOnly(taxPayerReferenceNumber);
            if (!exist)
            {
                return BadRequest("No payer parameter found");
            }

            //get extension
            string name = uploadedImage.FileName;
            if (string.IsNullOrWhiteSpace(name))
            {
                return StatusCode(HttpStatusCode.Forbidden);
            }

            // The extension is resolved by GetFileExtension from the declared type. No MIME check
            // is made on the file name here, unlike PostPictureUpload.
            string extension = _entityManager.GetFileExtension(imageTypeStringValue);

            string relativePath = $"{_merchantCode}/{taxPayerReferenceNumber}{extension}";
            string imageFolderPath = CyveNoConfigs.ImageFolderPath;
            string filePath = System.IO.Path.Combine(HttpContext.Current.Server.MapPath(imageFolderPath), relativePath);
            filePath.EnsureDirectoryExists();

            CyveNoCoreHelper.SaveBytesToFile(uploadedImage.InputStream.ToByteArray(), filePath);
            var relativePictureUrl = $"{imageFolderPath}{relativePath}";
            return Ok(_entityManager.PostPictureUpload(taxPayerReferenceNumber, relativePictureUrl));
        }

        #region Agents

        [Route("getAgentData/External")]
        [HttpGet]
        public IHttpActionResult GetAgentData(string payerUtin)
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

            // Mirrors GetPayerData for agents: one UTIN is sent, only the entry with the same
            // ReferenceNumber is kept, and a message-only response is returned when none matches.
            var cyveNoResponse = new CyveNo.Service.CyveNoServiceManager().GetAgentRegistrationData(_merchantCode, [payerUtin], false)
                .FirstOrDefault(x => x.ReferenceNumber == payerUtin);

            cyveNoResponse ??= new CyveNoResponse<TaxAgentDto>
                { StatusMessage = "Error retrieving agent information" };
            return Ok(cyveNoResponse);
        }

        [Route("localise/agents")]
        [HttpPost]
        public IHttpActionResult PostLocaliseAgent([FromBody] List<TaxPayerLocalise> localisePayers)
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

            if (localisePayers == null || !localisePayers.Any())
            {
                return BadRequest("No parameter found!");
            }

            // Same all-or-nothing rule as payer localisation: one agent that already exists
            // locally stops the whole batch.
            var deposit = _entityManager.TaxAgentExist(localisePayers.Select(x => x.PayerUtin).ToList());
            if (deposit.Any(x => x.Status))
            {
                var exists = deposit.Where(x => x.Status)
                    .Select(x => x.ResponseObject)
                    .Select(x => $"{x.TaxAgentName} to {x.RevenueOfficeName}");
                var data = new CyveNoResponse
                {
                    StatusMessage = $"Agent already localised: {exists.JoinAsString(", ")}"
                };

                return Ok(data);
            }

            var response = new CyveNo.Service.CyveNoServiceManager()
                .GetAgentRegistrationData(_merchantCode, localisePayers.Select(x => x.PayerUtin).ToList(), false);

            //payers to create or update
            var payers = response.Where(x => x.Status).Select(x => x.ResponseObject).ToList();

            //setting local properties here
            foreach (var payer in payers)
            {
                // Agents are matched by TaxAgentUtin. Unlike payers, a requested RevenueOffice of
                // zero is also skipped, so the agent keeps the office from the remote data.
                var local = localisePayers.FirstOrDefault(x => x.PayerUtin == payer.TaxAgentUtin);
                if (local == null || local.RevenueOffice == 0)
                {
                    continue;
                }

                payer.RevenueOfficeId = local.RevenueOffice;
            }

            var svResponse = _entityManager.RegisterOrUpdateTaxAgents(payers,
                $"{serviceUserInfo.Fullname}<{serviceUserInfo.Username}>");

            return Ok(svResponse);
        }

        [Route("viewAgent/editable")]
        [HttpPost]
        public IHttpActionResult PostViewAgentEditable(
            [FromBody] TaxPayerEditableField field)
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            if (field == null || string.IsNullOrWhiteSpace(field.Name) || string.IsNullOrWhiteSpace(field.Pk))
            {
                return BadRequest("No parameter found!");
            }

            // Synchronous counterpart of the payer field update, with the same validation and the
            // same 400 on a false Status.
            var svResponse = _entityManager.PostTaxAgentFieldUpdate(field);
            if (svResponse.Status == false)
            {
                return BadRequest(svResponse.StatusMessage);
            }

            return Ok(svResponse);
        }

        #endregion

        #region UpdatePayerJTb

        /// <summary>
        /// Posts a single-item pull request for the UTIN and merchant to the host stored in the
        /// merchant's payer_server_host setting. It takes the reply entry matching both UTIN and
        /// merchant code and maps it to a TaxPayerViewModel. On no match it returns a "No Record
        /// found" message, and on failure it returns the remote message. Any exception is logged
        /// and a response without Status set is returned.
        /// </summary>
        private CyveNoResponse<TaxPayerViewModel> GetRemotePayerData(string payerUtin)
        {
            var response = new CyveNoResponse<TaxPayerViewModel>();

            try
            {
                //  payer_server_host
                var url = _entityManager.GetMerchantLocalSettingValue(MerchantLocalSettingEnum.payer_server_host);
                var client = new MiHttpServiceWrapper(url);

                var payload = new List<RegistrationPullDto> { new() { Utin = payerUtin, MerchantCode = _merchantCode } };

                var clientResponse = client
                    .PostToRemoteService<List<RegistrationPullDto>, List<RegistrationResponseInfo<
                        RegistrationPullResponse>>>("api/RegistrationFetchPayer/fetchPayer", payload);

                // The remote service answers with a list, so both UTIN and merchant code are
                // matched to pick this request's entry.
                var firstOrDefault =
                    clientResponse.FirstOrDefault(x => x.Utin == payerUtin && x.MerchantCode == _merchantCode);
                if (firstOrDefault == null || !firstOrDefault.IsSuccessful ||
                    firstOrDefault.ResponseObject == null)
                {
                    response.StatusMessage = firstOrDefault == null
                        ? $"No Record found for {payerUtin}"
                        : firstOrDefault.StatusMessage;
                    return response;
                }

                var responseBody = firstOrDefault.ResponseObject;
                if (responseBody == null)
                {
                    response.StatusMessage = $"No Record found for {payerUtin}";
                    return response;
                }

                // PayerName is surname, first name and other name joined by spaces and trimmed.
                // With an empty other name, "S F " becomes "S F". PayerAddress joins address
                // lines, city and LGA name the same way but is not trimmed.
                var mappedPayer = new TaxPayerViewModel
                {
                    PayerUtin = responseBody.PayerUtin,
                    FirstName = responseBody.FirstName,
                    Othernames = responseBody.OtherName,
                    LastName = responseBody.Surname,
                    PayerName = $"{responseBody.Surname} {responseBody.FirstName} {responseBody.OtherName}".Trim(),
                    DateOfBirth = responseBody.DateofBirth,
                    Email = responseBody.Email,
                    PhoneNo = responseBody.PhoneNo,
                    CourtesyTitle = responseBody.CourtesyTitle,
                    JtbUtin = responseBody.JtbTin,
                    PayerAddress =
                        $"{responseBody.Address1} {responseBody.Address2} {responseBody.City} {responseBody.LgaName}",
                    GenderType = responseBody.GenderType,
                    Occupation = responseBody.Occupation,
                    MaritalStatusType = responseBody.MaritalStatusType,
                    TaxPayerReferenceNumber = responseBody.TaxPayerReferenceNumber
                };

                response.ResponseObject = mappedPayer;
                response.ReferenceNumber = payerUtin;
                response.Status = true;
                response.StatusMessage = "Transaction Successful: Record Found";
            }
            catch (Exception exception)
            {
                // The UTIN is attached to the exception data so the logged entry shows which payer
                // failed.
                exception.Data.Add("PayerUtin", payerUtin);
                CyveNoLog.LogException(exception);
            }

            return response;
        }

        [Route("payer")]
        [HttpGet]
        public IHttpActionResult GetPayerDetails(string payerReferenceNumber)
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            // A blank reference number is rejected before the service user check and the database
            // lookup.
            if (string.IsNullOrWhiteSpace(payerReferenceNumber))
            {
                return BadRequest("Invalid parameter");
            }

            serviceUserInfo = GetServiceUserInfo;
            if (serviceUserInfo == null)
            {
                return BadRequest("Invalid parameters type");
            }

            var svDto = _entityManager.GeTaxPayer(payerReferenceNumber);

            // Status is true exactly when a payer was found. The error message is set only when it
            // was not found, and the reply is 200 either way.
            var responseData = new CyveNoResponse<TaxPayerViewModel>
            {
                ResponseObject = svDto,
                ReferenceNumber = payerReferenceNumber,
                Status = svDto != null,
                StatusMessage = svDto == null ? "Error retrieving payer information" : null
            };

            return Ok(responseData);
        }

        [Route("UpdateUserJtb")]
        [HttpPost]
        public async Task<IHttpActionResult> UpdateUserJtb(
            [FromBody] UpdateViewPayerInfoRequestModel request)
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid parameters");
            }

            // Explicitly handle the case where the request body is null
            if (request == null)
            {
                return BadRequest("Request body cannot be null");
            }

            // Validate the model state
            if (!ModelState.IsValid)
            {
                // Data-annotation validation of the request model; the errors are returned in the
                // 400 body.
                return BadRequest(ModelState);
            }

            var svResponse = await _entityManager.UpdateUserJtb(request);

            if(svResponse.Status == false)
            {
                // A failed JTB update returns 400 with the whole response object as the body, not
                // only its message.
                return Content(HttpStatusCode.BadRequest, svResponse);
            }
        

            return Ok(svResponse);
        }
        #endregion


        #region Utility
        [Route("get-profile-photo/{taxPayerRefNo}")]
        [HttpGet]
        public async Task<IHttpActionResult> GetPayerPhoto(string taxPayerRefNo)
        {
            if (!ValidateMerchant())
            {
                return BadRequest("Invalid merchant parameters");
            }

            // Explicitly handle the case where the reference number is null/empty
            if (string.IsNullOrWhiteSpace(taxPayerRefNo))
            {
                return BadRequest("Reference number cannot be null or empty");
            }
            // Photo lookup is asynchronous. A result whose Succeeded is false is returned as 404
            // with the response in the body.
            var response = await _entityManager.GetPayerPhoto(taxPayerRefNo);
            
            if(response.Succeeded == false)
            {
                return Content(HttpStatusCode.NotFound, response);
            }

            return Ok(response);
        }
        #endregion
    }
}
