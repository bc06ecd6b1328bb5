/*
 * Updates a payer's or tax agent's contact details by UTIN, returns a payer's stored photograph,
 * and reads TCC, filing and objection status through stored procedures. The stored-procedure
 * readers share one pattern. They reject a blank key, run the procedure through
 * DBUtility.SqlSelect on Constants.Conn, and read the status code and message from the first row.
 * They return at once on "-1", and otherwise map the first row, or every row, into the response
 * DTO. Failures are caught and reported in StatusMessage. Disposal releases the EF context.
 */
using GalriNo;
using GalriNo.EntityFramework;
using GalriNo.EntityFramework.Extensions;
using GalriNo.Json.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Validation;
using System.Data.SqlClient;
using System.Dynamic;
using System.Linq;
using System.Linq.Dynamic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Transactions;
using System.Web;
using CyveNo.Core;
using CyveNo.Core.Domain;
using CyveNo.Core.Domain.ViewModel;
using CyveNo.Core.Logging;
using CyveNo.Core.Utilities;
using GalriNo.EntityFramework.Extensions;
using CyveNo.Core.Domain.Dto;

namespace CyveNo.Data.Entity;

public partial class EntityManager : DisposableObject
{
    /// <summary>
    /// Returns Status false with a message when the UTIN is blank or the payer type is unknown.
    /// Both checks happen before any database access.
    /// </summary>
    public async Task<CyveNoResponse> UpdateUserJtb(UpdateViewPayerInfoRequestModel request)
    {
        CyveNoResponse response = new();
        try
        {
            if (string.IsNullOrWhiteSpace(request.PayerUtin))
            {
                response.Status = false;
                response.StatusMessage = "Payer UTIN is required";
                return response;
            }

            bool updateResult = false;

            // "AG" updates a tax agent, while "DA" and "PA" update a tax payer. Any other code is
            // rejected.
            switch (request.PayerType)
            {
                case "AG":
                    updateResult = await this.UpdateTaxAgent(request);
                    break;
                case "DA":
                case "PA":
                    updateResult = await this.UpdateTaxPayer(request);
                    break;
                default:
                    response.Status = false;
                    response.StatusMessage = $"Unsupported payer type: {request.PayerType}";
                    return response;
            }

            // False from the helpers means no row has that UTIN.
            if (updateResult)
            {
                response.Status = true;
                response.StatusMessage = "Update successful";
            }
            else
            {
                response.Status = false;
                response.StatusMessage = $"No {this.GetEntityTypeDescription(request.PayerType)} found with UTIN: {request.PayerUtin}";
            }
        }
        catch (DbUpdateException)
        {
            // Both catches return a fixed message and discard the exception details.
            response.Status = false;
            response.StatusMessage = "Database update failed";
        }
        catch (Exception)
        {
            response.Status = false;
            response.StatusMessage = "An unexpected error occurred";
        }

        return response;
    }

    private async Task<bool> UpdateTaxAgent(UpdateViewPayerInfoRequestModel request)
    {
        var taxAgent = await _context.TaxAgents
            .FirstOrDefaultAsync(x => x.TaxAgentUtin == request.PayerUtin);

        if (taxAgent == null)
        {
            return false;
        }

        // Update only the specified fields
        taxAgent.Email = request.Email.ToLowerInvariant().Trim();
        // A null Email or PhoneNo throws here. UpdateUserJtb then reports that as "An unexpected
        // error occurred".
        taxAgent.PhoneNo = request.PhoneNo.Trim();
        
        // Update JTB UTIN if provided
        if (!string.IsNullOrWhiteSpace(request.JTBTin))
        {
            // A blank JTBTin leaves the stored JTB UTIN as it is, so this field is never cleared
            // through this path.
            taxAgent.JtbUtin = request.JTBTin.Trim();
        }

        // Returns true once the row is found, even if none of the values changed.
        await _context.SaveChangesAsync();
        return true;
    }

    private async Task<bool> UpdateTaxPayer(UpdateViewPayerInfoRequestModel request)
    {
        // Looks up the payer by PayerUtin only, with no merchant filter. The fields are then
        // handled the same way as for a tax agent.
        var taxPayer = await _context.TaxPayers
            .FirstOrDefaultAsync(x => x.PayerUtin == request.PayerUtin);

        if (taxPayer == null)
        {
            return false;
        }

        // Update only the specified fields
        taxPayer.Email = request.Email.ToLowerInvariant().Trim();
        taxPayer.PhoneNo = request.PhoneNo.Trim();
        
        // Update JTB UTIN if provided
        if (!string.IsNullOrWhiteSpace(request.JTBTin))
        {
            taxPayer.JtbUtin = request.JTBTin.Trim();
        }

        await _context.SaveChangesAsync();
        return true;
    }

    private string GetEntityTypeDescription(string payerType)
    {
        // Supplies the noun used in UpdateUserJtb's not-found message.
        return payerType switch
        {
            "AG" => "tax agent",
            "DA" or "PA" => "tax payer",
            _ => "entity"
        };
    }

    public async Task<Response<TaxPayerBiometric>> GetPayerPhoto(string taxPayerRefNo)
    {
        var response = new Response<TaxPayerBiometric>();

        try
        {
            var taxPayerInfo = await _context.TaxPayers
                .Where(x => x.TaxPayerReferenceNumber == taxPayerRefNo)
                .Select(x => new { x.TaxPayerReferenceNumber })
                .FirstOrDefaultAsync();

            // Only the Photograph column of the first biometric row for the reference is read.
            var photoInfo = await _context.TaxPayerBiometrics
                .Where(x => x.TaxPayerReferenceNumber == taxPayerRefNo)
                .Select(info => new { info.Photograph })
                .FirstOrDefaultAsync();

            // A biometric row counts as success even when its photograph is blank. CleanPhotograph
            // then yields a null Photograph.
            var biometricInfo = photoInfo == null ? null : new TaxPayerBiometric
            {
                TaxPayerReferenceNumber = taxPayerRefNo,
                Photograph = CleanPhotograph(photoInfo.Photograph)
            };

            if (biometricInfo != null)
            {
                response.MarkAsSuccess();
                response.RecordResponseObject = biometricInfo;
            }
            else
            {
                // Without a biometric row, the response still carries an object with the reference
                // and a null photograph, but MarkAsSuccess is not called.
                response.StatusMessage = "No data found";
                response.RecordResponseObject = new TaxPayerBiometric()
                {
                    TaxPayerReferenceNumber = taxPayerRefNo,
                    Photograph = null
                };
            }
        }
        catch (Exception ex)
        {
            response.StatusMessage = $"Error retrieving biometric data: {ex.Message}";
            CyveNoLog.LogException(ex);
        }
        return response;
    }

    public ResponseData<TCCInfoStatusDto> GetTCCInfoStatus(string taxPayerRefNo, int? taxYear)
    {
        ResponseData<TCCInfoStatusDto> response = new();

        try
        {
            // Validate input parameters
            if (string.IsNullOrWhiteSpace(taxPayerRefNo))
            {
                response.StatusCode = "-1";
                response.StatusMessage = "Invalid input parameter";
                response.RecordResponseObject = null;
                return response;
            }

            // The blank-reference check above returns before the procedure is called. The
            // reference is trimmed before it is sent.
            var cmd = new SqlCommand("[dbo].[GetTCCInfoStatus]")
            {
                CommandType = CommandType.StoredProcedure
            };
            cmd.Parameters.AddWithValue("@TaxPayerRefNo", taxPayerRefNo.Trim());
            cmd.Parameters.AddWithValue("@TaxYear", taxYear);

            var dt = DBUtility.SqlSelect(cmd, Constants.Conn);

            // Row 0 is indexed without checking the row count. An empty result throws, and the
            // general catch returns the exception message.
            string statusCode = dt.Rows[0]["ReturnCode"].ToString();
            string statusMessage = dt.Rows[0]["ReturnMessage"].ToString();
            // The procedure signals a failure with ReturnCode "-1", and its own message is passed
            // through with a null record.
            if (statusCode == "-1")
            {
                response.StatusCode = statusCode;
                response.StatusMessage = statusMessage;
                response.RecordResponseObject = null;
                return response;
            }

            // Only the first row is used. A null Requested value makes Field<DateTime> throw,
            // which the general catch turns into a message.
            var resultInfo = dt.AsEnumerable().Select(row => new TCCStatusInfo()
            {
                Requested = row.Field<DateTime>("Requested"),
                ValidatedDate = row.Field<DateTime?>("ValidatedDate"),
                ApprovedDate = row.Field<DateTime?>("ApprovedDate"),
                ReturnCode = row.Field<string>("ReturnCode"),
                ReturnMessage = row.Field<string>("ReturnMessage"),
            }).ToList()[0];


            var resultInfoDto = new TCCInfoStatusDto()
            {
                Requested = resultInfo.Requested,
                ValidatedDate = resultInfo.ValidatedDate,
                ApprovedDate = resultInfo.ApprovedDate,
            };

            // The code and message come from the procedure's row, not from this method.
            response.StatusCode = resultInfo.ReturnCode;
            response.StatusMessage = resultInfo.ReturnMessage;
            response.RecordResponseObject = resultInfoDto;
        }
        catch (DbEntityValidationException ex)
        {
            var errors = ex.Humanize();
            response.StatusMessage = errors.ToJsonString(true, true);
            CyveNoLog.Log.Error(errors.ToJsonString(true, true));
            CyveNoLog.Log.ErrorException("DbEntityValidationException Exception", ex);
        }
        catch (Exception ex)
        {
            response.StatusMessage = ex.Message;
            CyveNoLog.LogException(ex);
        }

        return response;
    }


    public ResponseData<TaxFilingStatusDto> GetTaxFilingInfoStatus(string payerUtin, int? assessmentYear)
    {
        ResponseData<TaxFilingStatusDto> response = new();

        try
        {
            // Validate input parameters
            if (string.IsNullOrWhiteSpace(payerUtin))
            {
                response.StatusCode = "-1";
                response.StatusMessage = "Invalid input parameter";
                response.RecordResponseObject = null;
                return response;
            }

            var cmd = new SqlCommand("[dbo].[GetAssessmentFilingStatus]")
            {
                CommandType = CommandType.StoredProcedure
            };
            cmd.Parameters.AddWithValue("@PayerUtin", payerUtin.Trim());
            cmd.Parameters.AddWithValue("@AssessmentYear", assessmentYear);

            var dt = DBUtility.SqlSelect(cmd, Constants.Conn);

            // This procedure reports its status in the StatusCode and StatusMessage columns, not
            // in ReturnCode and ReturnMessage.
            string statusCode = dt.Rows[0]["StatusCode"].ToString();
            string statusMessage = dt.Rows[0]["StatusMessage"].ToString();
            if (statusCode == "-1")
            {
                response.StatusCode = statusCode;
                response.StatusMessage = statusMessage;
                response.RecordResponseObject = null;
                return response;
            }

            // FiledDate is taken from the InitiatedDate column, and only the first row is used.
            var filingStatusInfo = dt.AsEnumerable().Select(row => new TaxFilingStatusInfo()
            {
                AssessmentId = row.Field<long>("AssessmentId"),
                FiledDate = row.Field<DateTime>("InitiatedDate"),
                ValidatedDate = row.Field<DateTime?>("ValidatedDate") ?? DateTime.MinValue,
                ApprovedDate = row.Field<DateTime?>("ApprovedDate") ?? DateTime.MinValue,
                StatusCode = row.Field<string>("StatusCode"),
                StatusMessage = row.Field<string>("StatusMessage")
            }).ToList()[0];


            var resultInfoDto = new TaxFilingStatusDto()
            {
                FiledDate = filingStatusInfo.FiledDate,
                ValidatedDate = filingStatusInfo.ValidatedDate,
                ApprovedDate = filingStatusInfo.ApprovedDate,
            };

            response.StatusCode = filingStatusInfo.StatusCode;
            response.StatusMessage = filingStatusInfo.StatusMessage;
            response.RecordResponseObject = resultInfoDto;
        }
        catch (DbEntityValidationException ex)
        {
            var errors = ex.Humanize();
            response.StatusMessage = errors.ToJsonString(true, true);
            CyveNoLog.Log.Error(errors.ToJsonString(true, true));
            CyveNoLog.Log.ErrorException("DbEntityValidationException Exception", ex);
        }
        catch (Exception ex)
        {
            response.StatusMessage = ex.Message;
            CyveNoLog.LogException(ex);
        }

        return response;
    }

    public ResponseData<AssessmentObjectionSummaryAndDetailsDto> GetAssessmentObjections(string taxPayerRefNo)
    {
        ResponseData<AssessmentObjectionSummaryAndDetailsDto> response = new();

        try
        {
            // Validate input parameters
            if (string.IsNullOrWhiteSpace(taxPayerRefNo))
            {
                response.StatusCode = "-1";
                response.StatusMessage = "Invalid input parameter";
                response.RecordResponseObject = null;
                return response;
            }

            var cmd = new SqlCommand("[dbo].[GetAssessmentObjectionSummaryAndDetails]")
            {
                CommandType = CommandType.StoredProcedure
            };
            cmd.Parameters.AddWithValue("@TaxPayerReferenceNumber", taxPayerRefNo.Trim());

            var dt = DBUtility.SqlSelect(cmd, Constants.Conn);

            // Unlike the two readers above, an empty result is checked here and reported as "-1"
            // before any row is indexed.
            if (dt.Rows.Count == 0)
            {
                response.StatusCode = "-1";
                response.StatusMessage = "No record found";
                response.RecordResponseObject = null;
                return response;
            }
            // Each row is one objection. TotalCount is repeated on every row and is read from the
            // first row only.
            var queryResultInfo = dt.AsEnumerable().Select(row => new AssessmentObjectionInfo()
            {
                TotalCount = row.Field<int>("TotalCount"),
                AssessmentId = row.Field<long>("AssessmentId"),
                ObjectionId = row.Field<int>("ObjectionId"),
                GrossIncome = row.Field<decimal>("GrossIncome"),
                Tax = row.Field<decimal>("Tax"),
            }).ToList();


            var result = queryResultInfo[0];

            var summaryAndDetailsDto = new AssessmentObjectionTotalCountDto()
            {
                TotalCount = result.TotalCount,
            };

            var detailsDto = new List<AssessmentObjectionDetailsDto1>();
            // Every row becomes one details entry, in the order the procedure returned them.
            detailsDto = queryResultInfo.Select(a => new AssessmentObjectionDetailsDto1()
            {
                AssessmentId = a.AssessmentId,
                ObjectionId = a.ObjectionId,
                GrossIncome = a.GrossIncome,
                Tax = a.Tax,

            }).ToList();

            var resultInfoDto = new AssessmentObjectionSummaryAndDetailsDto()
            {
                Summary = summaryAndDetailsDto,
                Details = detailsDto
            };

            // "00" is the success code set by this method itself.
            response.StatusCode = "00";
            response.StatusMessage = "Successfully fetched record(s)";
            response.RecordResponseObject = resultInfoDto;
        }
        catch (DbEntityValidationException ex)
        {
            var errors = ex.Humanize();
            response.StatusMessage = errors.ToJsonString(true, true);
            CyveNoLog.Log.Error(errors.ToJsonString(true, true));
            CyveNoLog.Log.ErrorException("DbEntityValidationException Exception", ex);
        }
        catch (Exception ex)
        {
            response.StatusMessage = ex.Message;
            CyveNoLog.LogException(ex);
        }

        return response;
    }

    #region Helper Methods
    /// <summary>
    /// A blank value gives null, and a value of two characters or fewer is returned unchanged.
    /// Anything longer loses its first two characters, so "abXYZ" becomes "XYZ".
    /// </summary>
    private static string CleanPhotograph(string photograph)
    {
        if (string.IsNullOrWhiteSpace(photograph))
        {
            return null;
        }
        if (photograph.Length <= 2)
        {
            return photograph;
        }
        return photograph.Substring(2);
    }

    private AssessmentDetail CreateAssessmentDetail()
    {
        return new AssessmentDetail();
    }
    #endregion

    protected override void DisposeManagedResources()
    {
        // The null-conditional call allows disposal when the context was never created. The
        // context is disposed before base cleanup runs.
        _context?.Dispose();
        base.DisposeManagedResources();
    }


    public class JaltevoNameValue
    {
        public string Value { get; set; }
        public string Name { get; set; }
    }
}
