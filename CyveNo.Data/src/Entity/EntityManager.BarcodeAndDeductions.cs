using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Net.Http;
using System.Net.Http.Headers;
using GalriNo;
using GalriNo.Collections.Extensions;
using GalriNo.Domain;
using GalriNo.Extensions;
using GalriNo.Json.Extensions;
using GalriNo.Utilities;
using GalriNo.WebApi.Clients;

using Newtonsoft.Json;
using CyveNo.Core.Domain;
using CyveNo.Core.Domain.Dto;
using GalriNo.EntityFramework.Extensions;
using Newtonsoft.Json.Linq;
using CyveNo.Core.Logging;
using Z.EntityFramework.Plus;

namespace CyveNo.Data.Entity
{
    public partial class EntityManager : DisposableObject
    {
        private readonly string _merchantCode;
        private readonly CyveNoSuiteDataContext _context;
        private Merchant _merchant = null;

        

        public Tuple<TccDto, Dictionary<MerchantLocalSettingEnum, string>, TccSignatory, string>
            GetTaxCertificateFull(string tccNo, string taxPayerReferenceNumber, List<MerchantLocalSettingEnum> localSettingEnums= null)
        {
            var tccDtos = _context.TaxCertificates
                .Where(x => x.MerchantId == _merchant.MerchantId && !x.IsDeleted &&
                            x.IsApproved == true && x.TccNo == tccNo && x.TaxPayerReferenceNumber == taxPayerReferenceNumber)
                .MapToTccDto(_merchantCode).DeferredSingleOrDefault().FutureValue();

            var taxInfos = _context.TaxCertificatePaymentDetails.Join(_context.Assessments, a => a.AssessmentId,
                    b => b.AssessmentId, (a, b) => new { a, b }).Where(x => x.a.TccNo == tccNo && x.b.MerchantId == _merchant.MerchantId && x.b.TaxPayerReferenceNumber == taxPayerReferenceNumber && x.b.IsDeleted == false && x.b.IsApproved == true)
                .Select(x => new TccInfo
                {
                    ReceiptNo = x.a.PaymentReceipt,
                    Year = x.a.TaxYear,
                    Income = x.b.TotalIncome > 0 ? x.b.TotalIncome : x.a.TotalIncome > 0 ? x.a.TotalIncome : x.b.GrossIncome,
                    Tax = x.a.TaxPaid
                }).ToList().OrderByDescending(x => x.Year);
            var signatoryInfo = _context.TaxCertificates
                .Where(x => x.MerchantId == _merchant.MerchantId && x.TccNo == tccNo && x.TaxPayerReferenceNumber == taxPayerReferenceNumber && x.IsApproved == true && x.IsDeleted == false)
                .Include(x => x.TaxCertificateSignatory)
                .Select(x => new TccSignatory
                {
                    TccNo = x.TccNo,
                    TaxPayerReferenceNumber = x.TaxPayerReferenceNumber,
                    SignatoryId = x.SignatoryId.Value,
                    SignatoryCaption = x.TaxCertificateSignatory.SignatoryCaption,
                    SignatoryName = x.TaxCertificateSignatory.SignatoryName,
                    SignatureUrl = x.TaxCertificateSignatory.SignatureUrl
                })
                .FutureValue();

            
            var taxPayerPhoto = _context.TaxPayerBiometrics
                    .Where(x => x.TaxPayerReferenceNumber == taxPayerReferenceNumber)
                .Select(x=>x.Photograph).DeferredFirstOrDefault().FutureValue();


            

            IEnumerable<MerchantLocalSetting> merchantLocalSettingRecord = null;

            if (localSettingEnums != null && localSettingEnums.Any())
            {
                
                var enumValues = localSettingEnums.Cast<int>().ToList();
                merchantLocalSettingRecord = _context.MerchantLocalSettings
                        .Where(x=>x.MerchantId==_merchant.MerchantId && enumValues.Contains(x.SettingTypeCode)).
                        Future();
            }
            var tccInfo = tccDtos.Value;

            if (tccInfo != null && taxInfos != null)
            {
                tccInfo.TccInfos = taxInfos.ToList();
            }
           

            return new Tuple<TccDto, Dictionary<MerchantLocalSettingEnum, string>, TccSignatory, string>
                (tccInfo,
                merchantLocalSettingRecord?.ToDictionary(x=>(MerchantLocalSettingEnum)x.SettingTypeCode, x=>x.Value), 
                signatoryInfo.Value, taxPayerPhoto.Value);
        }





        public string GenerateBarcode(string stringToencode)
        {
            string url = string.Empty;

            var endpoint = "api/v1/QrCoder/encode-string";

           var mainUrl = GetMerchantLocalSettingValue(MerchantLocalSettingEnum.QrApiUrl).EnsureEndsWith('/');

            if (!string.IsNullOrEmpty(stringToencode))
            {
                var input = new BarCodeRequest()
                {
                    rawString = stringToencode
                };
                var httpClient = new MiHttpServiceWrapper(mainUrl, null, null);
                var response = httpClient.PostToRemoteService(endpoint, input);
                response.EnsureSuccessStatusCode();
                url = response.Content.ReadAsAsync<BarcodeResponse>().Result.data.qrImageUrl;
            }
            return url;
        }

        public List<TccDto> GetTaxCertificates(List<string> tccNos)
        {
            var tccDtos = _context.TaxCertificates
                .Where(x => x.MerchantId == _merchant.MerchantId  && tccNos.Contains(x.TccNo))
                .MapToTccDto(_merchantCode).ToList();

            return tccDtos;
        }

        public CyveNoResponse ProcessMonthlyDeductionUpload(TaxAgentMonthlyDeductionMasterDto input)
        {
            var response = new CyveNoResponse();

            try
            {
                TaxAgent taxAgent;

                if (input.TaxAgentReferenceNumber.IsNullOrWhiteSpace())
                    taxAgent = _context.TaxAgents
                        .SingleOrDefault(x => x.MerchantId == _merchant.MerchantId && x.TaxAgentUtin == input.AgentUtin);
                else
                {
                    taxAgent = _context.TaxAgents
                        .SingleOrDefault(x => x.MerchantId == _merchant.MerchantId && x.TaxAgentReferenceNumber == input.TaxAgentReferenceNumber);
                }

                if (taxAgent == null)
                {
                    response.StatusMessage = "Unknow Tax Agent Information";
                    return response;
                }
                var taxPeriod = _context.FiscalPeriods.SingleOrDefault(x => x.TaxYear == input.Year);
                if (taxPeriod == null)
                {
                    response.StatusMessage = "Unknow Tax Year/Period";
                  
                    return response;
                }

                if (input.MonthItems == null || !input.MonthItems.Any())
                {
                    response.StatusMessage = "Month Item must be supplied";

                    return response;
                }

                //check for duplicates
                var duplicates = input.MonthItems.Duplicates(x => x.Month).ToList();
                if (duplicates.Any())
                {
                    response.StatusMessage = "Duplicate Month Detected. " + duplicates.ToDelimitedString(x => x.Month.ToString(), ",");
                    return response;
                }

                var records = new List<MonthlyDeductionReturn>();
                foreach(var monthlyItem in input.MonthItems)
                {
                    if (monthlyItem.Amount <= decimal.Zero)
                    {
                        response.StatusMessage = string.Format("Invalid Amount for {0}-{1}", monthlyItem.Month, monthlyItem.MonthName);
                        return response;
                    }
                    if (CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(monthlyItem.Month)?.ToUpper() !=
                        monthlyItem.MonthName?.ToUpper())
                    {
                        response.StatusMessage = "Unknown MonthName " + monthlyItem.MonthName;

                        return response;
                    }

                    records.Add(new MonthlyDeductionReturn()
                    {
                        TaxAgentReferenceNumber = taxAgent.TaxAgentReferenceNumber,
                        PeriodID = taxPeriod.PeriodID,
                        Year = taxPeriod.TaxYear,
                        Amount = monthlyItem.Amount,
                        Month = monthlyItem.Month,
                        MonthName = monthlyItem.MonthName,
                        CreatedDate = DateTime.Now,
                        CreatedBy = input.CreatedBy ?? "N/A"

                    });
                }

                _context.MonthlyDeductionReturns.AddRange(records);
                _context.SaveChanges();
                response.Status = true;
                response.StatusMessage = "Transaction Successful";

            }
            catch (System.Data.Entity.Validation.DbEntityValidationException ex)
            {
                var errors = ex.Humanize();
                response.StatusMessage = errors.ToJsonString(true, true);
                CyveNoLog.Log.Error(errors.ToJsonString(true, true));
                CyveNoLog.Log.ErrorException("DbEntityValidationException Exception", ex);
            }
            catch (Exception exception)
            {
                response.StatusMessage = exception.Message;
                
                CyveNoLog.LogException(exception);
            }

            return response;
        }
    }
}
