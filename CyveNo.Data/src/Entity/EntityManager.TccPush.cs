/*
 * Pushes tax clearance certificate (TCC) records to a remote service and flags them as pushed
 * locally. Two near-identical send methods run a stored procedure and map its first result table
 * into TaxPayerInfoDto rows. They fold every row's yearly figures into one delimited AccessDetails
 * string and post a single TaxPayerInfo, built from the first row, to a fixed relative API path.
 * The remote status code decides whether UpdateTccUploads flags the TCC through another stored
 * procedure. UpdateTccUpload runs that same procedure, also sets IsPushed through the Entity
 * Framework context, and returns the updated application.
 */
using GalriNo;
using GalriNo.EntityFramework;
using GalriNo.EntityFramework.Extensions;
using GalriNo.Extensions;
using GalriNo.Json.Extensions;
using GalriNo.Utilities;
using GalriNo.WebApi.Clients;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.Entity.Validation;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using CyveNo.Core;
using CyveNo.Core.Domain;
using CyveNo.Core.Logging;
using CyveNo.Core.Utilities;

namespace CyveNo.Data.Entity
{
    public partial class EntityManager : DisposableObject
    {
        /// <summary>
        /// Sends one TCC, chosen by its number, to the remote service. StatusCode is "-2" when no
        /// rows come back, and StatusMessage carries any exception text. A successful push leaves
        /// both StatusCode and StatusMessage unset, and the response never holds data.
        /// </summary>
        public ResponseData<List<TaxPayerInfo>> SendApprovedTccInfoToOnlineOldCyveNo(string approvedTccNo)
        {
            var response = new ResponseData<List<TaxPayerInfo>>();
            try
            {

                // Read up front because it is copied into the outgoing payload as StateCode.
                string stateCode = GetMerchantLocalSettingValue(MerchantLocalSettingEnum.StateCode);


                SqlCommand sqlCommand = new SqlCommand("[dbo].[SelectApprovedTCCAndPushOnlineBasedOnTccNo]");
                sqlCommand.CommandType = System.Data.CommandType.StoredProcedure;
                sqlCommand.Parameters.AddWithValue("@ApprovedTccNo", Convert.ToString(approvedTccNo));
                // Only the first table of the data set is used; each of its rows becomes one DTO
                // and one yearly entry in AccessDetails.
                DataSet _dataSet = DBUtility.SqlSelectDataSet(sqlCommand, Constants.Conn);
                if (string.IsNullOrEmpty(_dataSet.ToString()))
                {
                    response.StatusMessage = "No record to upload";
                    response.StatusCode = "-2";
                }
                else
                {
                    // row.Field<T> throws InvalidCastException on a DBNull value for the
                    // non-nullable long, DateTime and decimal columns. Any such null therefore
                    // ends the whole send through the outer catch, with the exception text as
                    // StatusMessage.
                    var data = (from row in _dataSet.Tables[0].AsEnumerable()
                                select new TaxPayerInfoDto
                                {
                                    TaxPayerReference = row.Field<string>("TaxPayerReferenceNumber"),
                                    Utin = row.Field<string>("PayerUtin"),
                                    PayerName = row.Field<string>("PayerName"),
                                    TaxOffice = row.Field<string>("ProcessingStation"),
                                    TaxOfficeCode = row.Field<long>("RevenueOfficeId"),
                                    TaxYear = Convert.ToInt32(row.Field<long>("AssessmentYear")),
                                    Requestedby = row.Field<string>("Requestedby"),
                                    Approvedby = row.Field<string>("Approvedby"),
                                    DateApproved = row.Field<DateTime>("IssuedDate"),
                                    TccNo = row.Field<string>("TccNo"),
                                    ExpiryDate = row.Field<DateTime>("ExpiryDate"),
                                    Organisation = row.Field<string>("EmployerName"),
                                    BusinessClass = row.Field<string>("BusinessClass"),
                                    AgentUtin = row.Field<string>("TaxAgentUtin"),
                                    TotalIncome = row.Field<decimal>("TotalIncome"),
                                    TaxPaid = row.Field<decimal>("TaxPaid"),
                                    PaymentReceipt = row.Field<string>("PaymentReceipt"),
                                    TccProduceTaxYear = Convert.ToInt32(row.Field<long>("TaxYear"))
                                }).ToList();
                    // An empty first table ends here with StatusCode "-2" and no HTTP call.
                    if (data == null || !data.Any())
                    {
                        response.StatusMessage = "No record to upload";
                        response.StatusCode = "-2";
                        return response;
                    }
                    // The payload's header fields come from the first row in the order the
                    // procedure returned them, not from the newest year chosen by the sort below.
                    var details = data.FirstOrDefault();
                    var TaxDescription = "";
                    var payertype = "";
                    // Each row adds "year=income=tax=receipt>", newest year first. For example,
                    // 2023 with 1500000 and 45000 and 2022 with 900000 and 27000 give
                    // "2023=1,500,000.00=45,000.00=R1>2022=900,000.00=27,000.00=R2>" under an
                    // en-US culture. Both :N and {0:n2} give two decimals with group separators.
                    foreach (var singletax in data.OrderByDescending(x => x.TaxYear))
                    {
                        var array = $"{singletax.TaxYear}={decimal.Parse(singletax.TotalIncome.ToString()):N}={string.Format("{0:n2}", singletax.TaxPaid)}={singletax.PaymentReceipt}>";
                        TaxDescription += array;
                    }

                    // Reversing, skipping one character and reversing again drops only the
                    // trailing '>'. Because data is non-empty here, there is always a character to
                    // drop.
                    var result1 = new string(TaxDescription.Reverse().Skip(1).Reverse().ToArray());

                    // A null or empty AgentUtin on the first row makes the payer type DA; any
                    // other value makes it PAYE.
                    if (!string.IsNullOrEmpty(details.AgentUtin))
                    {
                        payertype = "PAYE";
                    }
                    else
                    {
                        payertype = "DA";
                    }

                    TaxPayerInfo paye = new TaxPayerInfo
                    {
                        TaxPayerReference = details.TaxPayerReference,
                        Utin = details.Utin,
                        PayerName = details.PayerName,
                        TaxOffice = details.TaxOffice,
                        TaxOfficeCode = details.TaxOfficeCode,
                        TaxYear = details.TccProduceTaxYear,
                        AccessDetails = result1,
                        Requestedby = details.Requestedby,
                        Approvedby = details.Approvedby,
                        DateApproved = details.DateApproved,
                        TccNo = details.TccNo,
                        ExpiryDate = details.ExpiryDate,
                        StateCode = stateCode,
                        Organisation = details.Organisation,
                        BusinessClass = details.BusinessClass,
                        AgentUtin = details.AgentUtin,
                        Payertype = payertype
                    };
                    // The remote base URL comes from merchant settings and is given a trailing '/'
                    // before the relative API path is posted to it.
                    MiHttpServiceWrapper httpClientFramworkService = new MiHttpServiceWrapper(GetMerchantLocalSettingValue(MerchantLocalSettingEnum.RemoteCyveNoServiceBaseUrl).EnsureEndsWith('/'));



                    // Network and reply errors are caught here, so they set StatusMessage and are
                    // logged without reaching the outer handlers; the local TCC stays unflagged in
                    // that case.
                    try
                    {
                        // The serialized payload is written to standard output before the post.
                        Console.WriteLine(JsonConvert.SerializeObject(paye));
                        var result = httpClientFramworkService.PostToRemoteService("api/collection/payment/PostTCCInfo/", paye);
                        // A non-2xx status throws HttpRequestException, so the body is only read
                        // from a successful reply.
                        result.EnsureSuccessStatusCode();
                        // .Result blocks the calling thread until the body is deserialized into
                        // ResponseData<TaxPayerInfo>.
                        var response1 = result.Content.ReadAsAsync<ResponseData<TaxPayerInfo>>().Result;
                        // The TCC is flagged when the remote returns "00" with IsSuccessful true,
                        // or returns "-1" or "-2". A "00" without IsSuccessful true, or any other
                        // code, leaves it unflagged. The payer Utin is passed as the procedure's
                        // AgentUtin argument.
                        if (response1.StatusCode == "00")
                        {
                            if (response1.IsSuccessful == true)
                            {
                                UpdateTccUploads(details.TccNo, details.Utin);
                            }
                        }
                        else if (response1.StatusCode == "-1" || response1.StatusCode == "-2")
                        {
                            UpdateTccUploads(details.TccNo, details.Utin);
                        }
                    }
                    catch (Exception e)
                    {
                        response.StatusMessage = e.Message;
                        CyveNoLog.LogException(e);
                    }
                }


            }
            catch (DbEntityValidationException de)
            {
                // Humanize flattens entity validation errors into name/value pairs, which are
                // returned as indented JSON without null values and logged in the same form.
                List<NameValue> list = de.Humanize();
                response.StatusMessage = list.ToJsonString(indented: true, ignoreNullValues: true);
                CyveNoLog.Log.Error(list.ToJsonString(indented: true, ignoreNullValues: true));
                CyveNoLog.Log.ErrorException("DbEntityValidationException Exception", de);
            }
            catch (Exception e)
            {
                response.StatusMessage = e.Message;
                CyveNoLog.LogException(e);
            }
            return response;
        }
        
        
        /// <summary>
        /// Follows the same flow as SendApprovedTccInfoToOnlineOldCyveNo, but the procedure selects
        /// rows by merchant code. Each call still posts one payload, built from every row of the
        /// table, and flags only the first row's TccNo and Utin.
        /// </summary>
        public ResponseData<List<TaxPayerInfo>> SendApprovedTccInfoToOnlineOldCyveNoJob(string sentMerchantCode)
        {
            var response = new ResponseData<List<TaxPayerInfo>>();
            try
            {

                string stateCode = GetMerchantLocalSettingValue(MerchantLocalSettingEnum.StateCode);


                SqlCommand sqlCommand = new SqlCommand("[dbo].[SelectApprovedTCCAndPushOnline]");
                sqlCommand.CommandType = System.Data.CommandType.StoredProcedure;
                sqlCommand.Parameters.AddWithValue("@MerchantCode", Convert.ToString(sentMerchantCode));
                DataSet _dataSet = DBUtility.SqlSelectDataSet(sqlCommand, Constants.Conn);
                if (_dataSet == null || _dataSet.Tables.Count < 0 || _dataSet.Tables == null)
                {
                    response.StatusMessage = "No record to upload";
                    response.StatusCode = "-2";
                }
                else
                {
                    var data = (from row in _dataSet.Tables[0].AsEnumerable()
                        select new TaxPayerInfoDto
                        {
                            TaxPayerReference = row.Field<string>("TaxPayerReferenceNumber"),
                            Utin = row.Field<string>("PayerUtin"),
                            PayerName = row.Field<string>("PayerName"),
                            TaxOffice = row.Field<string>("ProcessingStation"),
                            TaxOfficeCode = row.Field<long>("RevenueOfficeId"),
                            TaxYear = Convert.ToInt32(row.Field<long>("AssessmentYear")),
                            Requestedby = row.Field<string>("Requestedby"),
                            Approvedby = row.Field<string>("Approvedby"),
                            DateApproved = row.Field<DateTime>("IssuedDate"),
                            TccNo = row.Field<string>("TccNo"),
                            ExpiryDate = row.Field<DateTime>("ExpiryDate"),
                            Organisation = row.Field<string>("EmployerName"),
                            BusinessClass = row.Field<string>("BusinessClass"),
                            AgentUtin = row.Field<string>("TaxAgentUtin"),
                            TotalIncome = row.Field<decimal>("TotalIncome"),
                            TaxPaid = row.Field<decimal>("TaxPaid"),
                            PaymentReceipt = row.Field<string>("PaymentReceipt"),
                            TccProduceTaxYear = Convert.ToInt32(row.Field<long>("TaxYear"))
                        }).ToList();
                    if (data == null || !data.Any())
                    {
                        response.StatusMessage = "No record to upload";
                        response.StatusCode = "-2";
                        return response;
                    }
                    var details = data.FirstOrDefault();
                    var TaxDescription = "";
                    var payertype = "";
                    foreach (var singletax in data.OrderByDescending(x => x.TaxYear))
                    {
                        var array = $"{singletax.TaxYear}={decimal.Parse(singletax.TotalIncome.ToString()):N}={string.Format("{0:n2}", singletax.TaxPaid)}={singletax.PaymentReceipt}>";
                        TaxDescription += array;
                    }

                    var result1 = new string(TaxDescription.Reverse().Skip(1).Reverse().ToArray());

                    // Any non-null AgentUtin, including an empty string, makes the type PAYE
                    // because || stops at the first test. For null, Convert.ToInt32(null) returns
                    // 0, so the type is DA.
                    if (details.AgentUtin != null || Convert.ToInt32(details.AgentUtin) > 0)
                    {
                        payertype = "PAYE";
                    }
                    else
                    {
                        payertype = "DA";
                    }

                    TaxPayerInfo paye = new TaxPayerInfo
                    {
                        TaxPayerReference = details.TaxPayerReference,
                        Utin = details.Utin,
                        PayerName = details.PayerName,
                        TaxOffice = details.TaxOffice,
                        TaxOfficeCode = details.TaxOfficeCode,
                        TaxYear = details.TccProduceTaxYear,
                        AccessDetails = result1,
                        Requestedby = details.Requestedby,
                        Approvedby = details.Approvedby,
                        DateApproved = details.DateApproved,
                        TccNo = details.TccNo,
                        ExpiryDate = details.ExpiryDate,
                        StateCode = stateCode,
                        Organisation = details.Organisation,
                        BusinessClass = details.BusinessClass,
                        AgentUtin = details.AgentUtin,
                        Payertype = payertype
                    };
                    MiHttpServiceWrapper httpClientFramworkService = new MiHttpServiceWrapper(GetMerchantLocalSettingValue(MerchantLocalSettingEnum.RemoteCyveNoServiceBaseUrl).EnsureEndsWith('/'));



                    try
                    {
                        Console.WriteLine(JsonConvert.SerializeObject(paye));
                        var result = httpClientFramworkService.PostToRemoteService("api/collection/payment/PostTCCInfo/", paye);
                        result.EnsureSuccessStatusCode();
                        var response1 = result.Content.ReadAsAsync<ResponseData<TaxPayerInfo>>().Result;
                        // Uses the same flagging rules as the single-TCC method: "00" with
                        // IsSuccessful true, or "-1" or "-2".
                        if (response1.StatusCode == "00")
                        {
                            if (response1.IsSuccessful == true)
                            {
                                UpdateTccUploads(details.TccNo, details.Utin);
                            }
                        }
                        else if (response1.StatusCode == "-1" || response1.StatusCode == "-2")
                        {
                            UpdateTccUploads(details.TccNo, details.Utin);
                        }
                    }
                    catch (Exception e)
                    {
                        response.StatusMessage = e.Message;
                        CyveNoLog.LogException(e);
                    }
                }


            }
            catch (DbEntityValidationException de)
            {
                List<NameValue> list = de.Humanize();
                response.StatusMessage = list.ToJsonString(indented: true, ignoreNullValues: true);
                CyveNoLog.Log.Error(list.ToJsonString(indented: true, ignoreNullValues: true));
                CyveNoLog.Log.ErrorException("DbEntityValidationException Exception", de);
            }
            catch (Exception e)
            {
                response.StatusMessage = e.Message;
                CyveNoLog.LogException(e);
            }
            return response;
        }
        
        
      /// <summary>
      /// Flags a TCC as pushed through UpdateTccPushOnlineToTrue, matched on TccNo and the given
      /// UTIN. Returns 1 when ExecuteSqlCommand reports a negative count and 0 for zero or more.
      /// The send methods above ignore this value.
      /// </summary>
      public int UpdateTccUploads(string tccNo,string agentUtin)
        {
            int result = 0;
            SqlCommand sqlCommand = new SqlCommand("[dbo].[UpdateTccPushOnlineToTrue]");
            sqlCommand.CommandType = System.Data.CommandType.StoredProcedure;
            sqlCommand.Parameters.AddWithValue("@TccNo", Convert.ToString(tccNo));
            sqlCommand.Parameters.AddWithValue("@AgentUtin", Convert.ToString(agentUtin));
           var updated = DBUtility.ExecuteSqlCommand(sqlCommand, Constants.Conn);
            if (updated < 0)
            {
                result = 1;
            }
            else
            {
                result = 0;
            }
            return result;
           
        }

        /// <summary>
        /// Async variant that runs the same procedure, then loads the application whose TccNo and
        /// PayerUtin match and sets IsPushed through the context. Returns null when nothing
        /// matches, and SingleOrDefault throws if several match. The SQL update has already run by
        /// then and is not undone when null is returned.
        /// </summary>
        public async Task<TccApplication> UpdateTccUpload(string tccNo, string agentUtin)
        {
            SqlCommand sqlCommand = new SqlCommand("[dbo].[UpdateTccPushOnlineToTrue]");
            sqlCommand.CommandType = System.Data.CommandType.StoredProcedure;
            sqlCommand.Parameters.AddWithValue("@TccNo", Convert.ToString(tccNo));
            sqlCommand.Parameters.AddWithValue("@AgentUtin", Convert.ToString(agentUtin));
          DBUtility.ExecuteSqlCommand(sqlCommand, Constants.Conn);
          TccApplication dbappTcc = _context.TccApplications.SingleOrDefault((x) => x.TccNo == tccNo&& x.PayerUtin == agentUtin);

          if (dbappTcc == null)
          {
              return null;
          }
 
       // Nothing here catches an exception from SaveChangesAsync, so a failed save propagates to
       // the caller.
       dbappTcc.IsPushed = true;
       await _context.SaveChangesAsync();
       return dbappTcc;

        }
    }
}
