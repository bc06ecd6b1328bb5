/*
 * Issues tax clearance certificates and serves them to listing, approval and reversal screens,
 * each query scoped to a merchant. ProcessTaxCertificates builds a certificate from the taxpayer
 * record, the next generated number, the fiscal period and that period's payment assessments, then
 * saves it. GetTaxCertificatesForApproval and GetTaxAgentsForCertificateApproval list the
 * certificates still undecided in the caller's revenue offices. GetTaxCertificateForReversal loads
 * the record that the reversal workflow acts on. The two Send...Previous methods turn approved
 * certificates into taxpayer records and submit them through OldSystemHelper with the shared
 * Client, and SendSmsParam passes a message to the SMS manager.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Validation;
using System.Linq;
using System.Threading.Tasks;
using GalriNo;
using GalriNo.EntityFramework.Extensions;
using GalriNo.Extensions;
using GalriNo.Json.Extensions;
using GalriNo.Utilities;
using CyveNo.Core;
using CyveNo.Core.Domain;
using CyveNo.Core.Domain.Dto;
using CyveNo.Core.Logging;
using CyveNo.Core.Sms;


namespace CyveNo.Data.Entity
{
    public partial class EntityManager : DisposableObject
    {
        /// <summary>
        /// The steps are: reject a duplicate for the same reference and period, load the taxpayer,
        /// generate the next number and gather the period's assessments. It then derives the
        /// business name and income source and saves the certificate with its payment lines in one
        /// call.
        /// </summary>
        public CyveNoResponse ProcessTaxCertificates(TccApplication input, ServiceUserInfo userInfo)
        {
            var response = new CyveNoResponse();
            try
            {
                // Any non-deleted certificate for the period blocks a new one, approved or not; a
                // reversed certificate is soft-deleted and so no longer blocks one.
                var previousRecord = _context.TaxCertificates.FirstOrDefault(x => x.MerchantId == _merchant.MerchantId
                                                                                  && x.TaxPayerReferenceNumber == input.TaxPayerReferenceNumber
                                                                                  && x.PeriodID == input.PeriodID && !x.IsDeleted);
                if (previousRecord != null)
                {
                    response.StatusMessage = $"Tax Clearance is already processed for {previousRecord.Lastname} {previousRecord.Firstname} [Tcc No = {previousRecord.TccNo} ]";
                    return response;
                }

                var taxPayer = _context.GetTaxPayer(_merchant.MerchantId, input.TaxPayerReferenceNumber);

                if (taxPayer == null)
                {
                    response.StatusMessage = $"Tax payer record cannot be found:: {input.TaxPayerReferenceNumber}";
                    return response;
                }

                // The next number is derived in the database from the last one generated for this
                // merchant.
                var tccNo = _context.GetLastGeneratedTccNo(_merchant.MerchantId);
                tccNo = _context.GenerateTaxCertificateNo(_merchant.MerchantId, tccNo);

                var fiscalYear = _context.GetCurrentFiscalYear(input.PeriodID);

                // The expiry is one year after the fiscal period's end, not after the issue date.
                // A period ending in year N expires on the same month and day in N+1, and
                // DateTime.AddYears moves 29 February to the 28th.
                var currentDate = fiscalYear.EndPeriod;
                
                var tcc = new TaxCertificate
                {
                    MerchantId = _merchant.MerchantId,
                    TccNo = tccNo,
                    TaxPayerReferenceNumber = taxPayer.TaxPayerReferenceNumber,
                    Utin = taxPayer.PayerUtin,
                    PeriodID = input.PeriodID,
                    TaxYear = input.TaxYear,
                    CourtesyTitle = taxPayer.CourtesyTitle,
                    Lastname = taxPayer.LastName,
                    Firstname = taxPayer.FirstName,
                    Othernames = taxPayer.Othernames,
                    Address = taxPayer.PayerAddress,
                    IssuedDate = DateTime.Now,
                    ExpiryDate = currentDate.AddYears(1),
                    CreatedBy = $"{userInfo.Fullname}<{userInfo.Username}>",
                    CreatedDate = DateTime.Now,
                    RevenueOfficeId = taxPayer.RevenueOfficeId.To<long>(),
                    ProcessingStation = taxPayer.RevenueOffice.RevenueOfficeName,
                    SignatoryId = _context.GetCurrentSignatory(_merchant.MerchantId),
                    IsDeleted = false
                };

                // Each assessment the context returns for the reference and period becomes one
                // payment line on the certificate.
                var assessments = _context.GetTaxPaymentAssessments(tcc.TaxPayerReferenceNumber, tcc.PeriodID);

                foreach (var assessment in assessments)
                {
                    // A TotalIncome of zero or less falls back to GrossIncome; for example, total
                    // 0 and gross 500000 records 500000.
                    tcc.TaxCertificatePaymentDetails.Add(new TaxCertificatePaymentDetail
                    {
                        AssessmentId = assessment.AssessmentId,
                        TaxYear = assessment.AssessmentYear,
                        TotalIncome = assessment.TotalIncome > 0 ? assessment.TotalIncome : assessment.GrossIncome,
                        TaxPaid = assessment.TaxPaid,
                        PaymentReceipt = assessment.PaymentReceipt
                    });
                }

                string businessName = null;
                string incomeSource = null;

                // Single throws unless exactly one assessment belongs to the certificate's own
                // period, and the general catch reports this without saving anything.
                var lastAssessment = assessments.Single(x => x.PeriodID == tcc.PeriodID);

                // When that assessment lists business items, the first business name is used, and
                // the income source comes from the taxpayer's occupation, with "Self Employment"
                // as the default for both.
                var businesses = lastAssessment.PayerReturnsBusinessItems.ToList();
                if (businesses.Any())
                {
                    businessName = businesses.First().BusinessName;
                    businessName = businessName ?? "Self Employment";
                    incomeSource = taxPayer.Occupation ?? "Self Employment";
                }
                else
                {
                    // Convert.ToInt32 of a null id gives 0, so a missing classification takes the
                    // else branch below.
                    var classificationId = assessments.FirstOrDefault(x => x.PeriodID == tcc.PeriodID)?.IncomeSourceClassification.IncomeSourceClassifyId;
                    var classificationType = assessments.FirstOrDefault(x => x.PeriodID == tcc.PeriodID)?.IncomeSourceClassification.IncomeSourceDefinition;

                    // Classification id 2 takes the tax agent's name for the business name, and
                    // every other id uses the upper-cased classification definition for both
                    // fields.
                    if (Convert.ToInt32(classificationId) == 2)
                    {
                        businessName = taxPayer.TaxAgent?.TaxAgentName;
                        businessName = businessName ?? "In Employment";
                        incomeSource = "In Employment";
                    }
                    else
                    {
                        businessName = classificationType.ToUpperInvariant();
                        incomeSource = classificationType.ToUpperInvariant();
                    }
                }

                // "N/A" is the last fallback, so both fields are never saved as null.
                businessName = businessName ?? "N/A";
                incomeSource = incomeSource ?? "N/A";

                tcc.BusinessName = businessName;
                tcc.IncomeSource = incomeSource;

                _context.TaxCertificates.Add(tcc);
                _context.SaveChanges();
                response.Status = true;
                response.StatusMessage = "Transaction Successful!!!";
                // The caller receives the taxpayer reference and the new certificate number.
                response.ReferenceNumber = tcc.TaxPayerReferenceNumber;
                response.ResponseObject = tcc.TccNo;
            }
            catch (DbEntityValidationException ex)
            {

                var errors = ex.Humanize();
                response.StatusMessage = errors.ToJsonString(true,true);
                CyveNoLog.Log.Error(errors.ToJsonString(true,  true));
                CyveNoLog.Log.ErrorException("DbEntityValidationException Exception", ex);
            }
            catch (Exception ex)
            {
                response.StatusMessage = ex.Message;
                CyveNoLog.LogException(ex);
            }

            return response;
        }



        /// <summary>
        /// Taxpayers see their own certificates, agents see their clients' certificates, and staff
        /// see those of their revenue offices. Self-service users see only approved ones, staff see
        /// every approval state, and IsDeleted is not filtered here, so reversed certificates are
        /// listed.
        /// </summary>
        public IQueryable<TccDto> GetTaxCertificates(ServiceUserInfo userInfo)
        {
            // Every branch below replaces this empty query.
            IQueryable<TaxCertificate> filterData = Enumerable.Empty<TaxCertificate>().AsQueryable();

            if (userInfo.IsSelfServiceUser)
            {
                if (userInfo.UserType == UserType.Taxpayer)
                {
                    filterData = _context.TaxCertificates.Where(x => x.TaxPayerReferenceNumber == userInfo.ReferenceNumber);
                }
                else
                {
                    filterData = _context.TaxCertificates.Where(x => x.TaxPayer.TaxAgentReferenceNumber == userInfo.ReferenceNumber);
                }
            }
            else
            {
                filterData =_context.TaxCertificates.Where(x=>userInfo.RevenueOffices.Contains(x.RevenueOfficeId));
            }


            // For staff, the !IsSelfServiceUser term is true, so the approval check drops out of
            // the predicate.
            return filterData.Where(x => x.MerchantId == _merchant.MerchantId && (!userInfo.IsSelfServiceUser || x.IsApproved == true))
                .MapToTccDto(_merchantCode);
        }



        /// <summary>
        /// Lists the non-deleted certificates in the caller's offices that are still undecided,
        /// shaped as Maker approval rows.
        /// </summary>
        public IQueryable<TccApprovalDto> GetTaxCertificatesForApproval(ServiceUserInfo userInfo)
        {
            return _context.TaxCertificates
                .Where(x => x.MerchantId == _merchant.MerchantId && !x.IsDeleted && x.IsApproved == null && userInfo.RevenueOffices.Contains(x.RevenueOfficeId))
                .MapToApprovalDto(_merchantCode, TccApprovalTypeEnum.Maker);
        }

        /// <summary>
        /// For a maker, the certificate must exist, have no pending reversal and no accepted
        /// reversal, and must itself be approved, or else data stays null. For a checker, the
        /// certificate is reached through any reversal row for the same number, reference and
        /// merchant. A null result becomes the not-found message.
        /// </summary>
        public CyveNoResponse<TccApprovalDto> GetTaxCertificateForReversal(string tccNo, string taxPayerReferenceNumber, bool isMaker)
        {
            var data = new TccApprovalDto();
            var response = new CyveNoResponse<TccApprovalDto>();

            if (isMaker)
            {
                var approvedRecord = _context.TaxCertificates
                    .SingleOrDefault(x => x.MerchantId == _merchant.MerchantId && x.TccNo == tccNo && x.TaxPayerReferenceNumber == taxPayerReferenceNumber
                                          && !x.IsDeleted);
                if (approvedRecord == null)
                {
                    response.StatusMessage = "Tax Certificate cannot be found";
                    return response;
                }

                // Rejected reversals are soft-deleted by PostTaxCertificatesReversalV2, so they
                // are left out here and do not block a new request.
                var tccReversalRecords = approvedRecord.TccReversals.Where(x => !x.IsDeleted).ToList();
                if (tccReversalRecords.Any(x => x.IsApproved == null))
                {
                    response.StatusMessage = "Nullification Request has been submitted already, and it is undergoing approval process.";
                    return response;
                }

                if (tccReversalRecords.Any(x => x.IsApproved == true))
                {
                    response.StatusMessage = "This Tax Certificate has been nullified/invalidated. Kindly contact supprt for more information.";
                    return response;
                }

                data = _context.TaxCertificates
                    .Where(x => x.MerchantId == _merchant.MerchantId && x.TccNo == tccNo && x.TaxPayerReferenceNumber == taxPayerReferenceNumber
                                && !x.IsDeleted && x.IsApproved == true)
                    .MapToApprovalDtoBasic(_merchantCode)
                    .FirstOrDefault();
            }
            else
            {                 
                // The join is on TccNo alone, so both sides are restricted to the current
                // merchant, and the first match is taken.
                data = _context.TccReversals.Join(_context.TaxCertificates, a => a.TccNo, b => b.TccNo,
                    (a, b) => new
                    {
                        a,
                        b
                    }).Where(x => x.a.TccNo == tccNo && x.a.TaxPayerReferenceNumber == taxPayerReferenceNumber && x.a.MerchantId == _merchant.MerchantId
                                  && x.b.MerchantId == _merchant.MerchantId)
                    .Select(x=>x.b)
                    .MapToApprovalDto(_merchantCode, TccApprovalTypeEnum.Checker)
                    .FirstOrDefault();

            }

            response.Status = data != null;
            if (!response.Status)
            {
                response.StatusMessage = "This record cannot be found. Please check your entries again.";
            }

            response.ResponseObject = data;
            return response;
        }



        /// <summary>
        /// Builds the distinct agent name and reference pairs for taxpayers who have undecided
        /// certificates in the caller's offices; taxpayers without an agent reference are left out.
        /// </summary>
        public List<NameValue> GetTaxAgentsForCertificateApproval(ServiceUserInfo userInfo)
        {
            return _context.TaxCertificates
                .Join(_context.TaxPayers, a => a.TaxPayerReferenceNumber, b => b.TaxPayerReferenceNumber,
                    (a, b) => new
                    {
                        a,
                        b
                    })
                .Where(x => x.a.MerchantId == _merchant.MerchantId && !x.a.IsDeleted && x.a.IsApproved == null && userInfo.RevenueOffices.Contains(x.a.RevenueOfficeId)
                            && x.b.TaxAgentReferenceNumber != null)
                .Select(x => new NameValue
                {
                    Name = x.b.TaxAgent.TaxAgentName,
                    Value = x.b.TaxAgentReferenceNumber
                })
                .Distinct()
                .ToList();
        }

      
        public SmsContent Sms { get; set; }

        /// <summary>
        /// Builds the message from its arguments, posts it through _smsmanager and returns that
        /// result unchanged.
        /// </summary>
        public SmsMessageClass SendSmsParam(string number, string merchantCode, string message)
        {
            SmsContent model;

            model = Sms;
            model = new SmsContent { Phone = number, MerchantCode = merchantCode, Message = message };

            var response = _smsmanager.PostSmsParameter(model);
            if (response.IsSuccessful)
            {
                var status = response.StatusCode;
            }
            return response;
        }


        /// <summary>
        /// Sends one approved, non-deleted certificate of the current merchant. A null or 1
        /// TaxPayerType maps to INDIVIDUAL and any other value to CORPORATE. The category is PAYE
        /// when there is no industrial sector and COMPANY otherwise, and an empty phone number
        /// falls back to a fixed number.
        /// </summary>
        public async Task<ResponseData<List<TaxPayerInfo>>> SendApprovedTccInfoToOnlineOldCyveNoPrevious(string approvedTccNo)
        {
            var data = await _context.TaxCertificates.Where(x => x.TccNo == approvedTccNo && x.MerchantId == _merchant.MerchantId
                                                                  && x.IsApproved == true && !x.IsDeleted)
                .Select(x => new TaxPayerInfoDataDto
                {
                    UTIN = x.Utin,
                    RCN = x.TaxPayerReferenceNumber,
                    TIN = x.TaxPayer.ConfirmingInfoAtTaxOffices,
                    TAN = x.TaxPayer.TaxAccountNumber,
                    TaxPayerType = (x.TaxPayer.TaxPayerType == null ? "INDIVIDUAL" : (x.TaxPayer.TaxPayerType == 1 ? "INDIVIDUAL" : "CORPORATE")),
                    TaxPayerCategory = (x.TaxPayer.IndustrialSectorId == null ? "PAYE" : "COMPANY"),
                    Title = (x.TaxPayer.CourtesyTitle == null ? "" : x.TaxPayer.CourtesyTitle),
                    Designation = "",
                    Surname = x.Lastname,
                    FirstName = x.Firstname,
                    OtherNames = x.Othernames,
                    Position = "",
                    Salutation = "",
                    Location = "", City = "",
                    RefNo = x.TccNo,
                    TaxPayerName = x.Lastname + " " + x.Firstname + " " + (x.Othernames == null ? "" : x.Othernames),
                    PhoneNumber = ((x.TaxPayer.PhoneNumber == null || x.TaxPayer.PhoneNumber == "") ? "08000000000" : x.TaxPayer.PhoneNumber),
                    EmailAddress = x.TaxPayer.EmailAddress,
                    State = x.TaxPayer.RevenueOffice.TaxPayerOffices.State.StateName

                }).ToListAsync();


            var reqData = new ResponseData<List<TaxPayerInfo>>();
            // The array is sized to the query result, so when no certificate matches, an empty
            // list is still submitted.
            var taxPayerInfoReq = new TaxPayerInfoReq[data.Count];

            for (int i = 0; i < data.Count; i++)
            {
                var x = data[i];


                // Location, city and country are fixed values rather than data from the
                // certificate.
                taxPayerInfoReq[i] = new TaxPayerInfoReq
                {
                    utin = x.UTIN,
                    rcn = x.RCN,
                    tin = x.TIN,
                    tan = x.TAN,
                    designation = "",
                    position = "",
                    taxPayerType = x.TaxPayerType,
                    taxPayerCategory = x.TaxPayerCategory,
                    courtesyTitle = x.Title,
                    salutation = "",
                    lastname = x.Surname,
                    firstname = x.FirstName,
                    othernames = x.OtherNames,
                    fullName = x.TaxPayerName,
                    state = x.State,
                    location = "ABUJA",
                    city = "ABUJA",
                    country = "NIGERIA",
                    phoneNumber = x.PhoneNumber,
                    emailAddress = x.EmailAddress,
                    refNo = x.RefNo
                };

            }

            var reqInput = new TaxReq
            {
                taxPayerInfoList = taxPayerInfoReq


            };

            // The helper's response replaces the empty ResponseData created above and is returned
            // as it is.
            reqData = OldSystemHelper.SubmitTaxAssessmentAPIJson(Client, reqInput);

            return reqData;
        }


        /// <summary>
        /// Works like the single-certificate sender, but takes every approved certificate of the
        /// merchant found inside the query from sentMerchantCode rather than the current merchant,
        /// without an IsDeleted filter.
        /// </summary>
        public async  Task<ResponseData<List<TaxPayerInfo>>> SendApprovedTccInfoToOnlineOldCyveNoJobPrevious (string sentMerchantCode)
        {
            var data = await _context.TaxCertificates.Where(x => (x.IsApproved == true) && x.MerchantId == _context.Merchants.Where(x1 => x1.MerchantCode == sentMerchantCode)
            .Select(x1 => x1.MerchantId).FirstOrDefault())
                .Select(x => new TaxPayerInfoDataDto
                {
                    UTIN = x.Utin,
                    RCN = x.TaxPayerReferenceNumber,
                    TIN = x.TaxPayer.ConfirmingInfoAtTaxOffices,
                    TAN = x.TaxPayer.TaxAccountNumber,
                    TaxPayerType =(x.TaxPayer.TaxPayerType == null ?"INDIVIDUAL": (x.TaxPayer.TaxPayerType == 1 ?"INDIVIDUAL":"CORPORATE")),
                    TaxPayerCategory = (x.TaxPayer.IndustrialSectorId == null ? "PAYE" : "COMPANY"),
                    Title = (x.TaxPayer.CourtesyTitle == null ? "" : x.TaxPayer.CourtesyTitle),
                    Designation = "",
                    Surname = x.Lastname,
                    FirstName = x.Firstname,
                    OtherNames = x.Othernames,
                    Position = "",
                    Salutation = "",
                    Location = "",City = "",
                    RefNo = x.TccNo,
                    TaxPayerName = x.Lastname + " " + x.Firstname + " " + (x.Othernames == null ? "" : x.Othernames),
                    PhoneNumber = ((x.TaxPayer.PhoneNumber == null || x.TaxPayer.PhoneNumber == "") ? "08000000000" : x.TaxPayer.PhoneNumber),
                    EmailAddress = x.TaxPayer.EmailAddress,
                    State = x.TaxPayer.RevenueOffice.TaxPayerOffices.State.StateName
                  
                }).ToListAsync();


            var reqData = new ResponseData<List<TaxPayerInfo>>();
            // As above, zero rows give an empty array that is still submitted.
            var taxPayerInfoReq = new TaxPayerInfoReq[data.Count];

            for (int i = 0; i < data.Count; i++)
            {
                var x = data[i];


                taxPayerInfoReq[i] = new TaxPayerInfoReq
                {
                    utin=x.UTIN,
                    rcn=x.RCN,
                    tin =x.TIN,
                    tan=x.TAN,
                    designation = "",
                    position = "",
                    taxPayerType=x.TaxPayerType,
                    taxPayerCategory=x.TaxPayerCategory,
                    courtesyTitle=x.Title,
                    salutation = "",
                    lastname=x.Surname,
                    firstname=x.FirstName,
                    othernames=x.OtherNames,
                    fullName=x.TaxPayerName,
                    state=x.State,
                    location="ABUJA",
                    city = "ABUJA",
                    country="NIGERIA",
                    phoneNumber =x.PhoneNumber,
                    emailAddress=x.EmailAddress,
                    refNo=x.RefNo
                };

            }

            var reqInput = new TaxReq
            {
                taxPayerInfoList = taxPayerInfoReq


            };

            // Sends all rows in one request through the shared Client and returns the helper's
            // response.
            reqData = OldSystemHelper.SubmitTaxAssessmentAPIJson(Client, reqInput);

            return reqData;
        }
    }
}
