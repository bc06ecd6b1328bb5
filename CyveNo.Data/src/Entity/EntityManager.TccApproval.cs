/*
 * Records approval decisions on pending certificates of the current merchant and forwards approved
 * ones to the older CyveNo, both through the shared _context and scoped by _merchant.MerchantId. A
 * certificate left approved and not deleted by PostTaxCertificatesForApproval becomes a candidate
 * for ProcessTccInformationToOldCyveNo until its IsDownloadToOldCyveNo flag is set. Each method
 * stages its changes on tracked entities and calls SaveChanges once at the end.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Validation;
using System.Linq;
using GalriNo;
using GalriNo.EntityFramework.Extensions;
using GalriNo.Json.Extensions;
using CyveNo.Core.Domain;
using CyveNo.Core.Domain.Dto;
using CyveNo.Core.Logging;

namespace CyveNo.Data.Entity
{
    public partial class EntityManager : DisposableObject
    {
        /// <summary>
        /// Approves (or refuses) the certificates awaiting approval, as listed by GetTaxCertificatesForApproval. The decision
        /// goes on the certificate and its application; a refused certificate is withdrawn, its application closed and the
        /// payments it used released, so that the payer can apply again.
        /// </summary>
        public CyveNoResponse PostTaxCertificatesForApproval(List<TccApprovalDetails> tccs)
        {
            var response = new CyveNoResponse();
            try
            {
                // The database query narrows only by TccNo through Contains. The in-memory Where
                // then also requires the TaxPayerReferenceNumber of the same input entry. Example:
                // input A with reference R1 loads a stored A with R2, which is dropped here.
                var tccNos = tccs.Select(x => x.TccNo).ToList();
                var certificates = _context.TaxCertificates
                    .Where(x => x.MerchantId == _merchant.MerchantId && !x.IsDeleted && x.IsApproved == null && tccNos.Contains(x.TccNo))
                    .ToList()
                    .Where(x => tccs.Any(y => y.TccNo == x.TccNo && y.TaxPayerReferenceNumber == x.TaxPayerReferenceNumber))
                    .ToList();

                // Any mismatch aborts before any change is made. A certificate that is already
                // decided, deleted, of another merchant or with a different reference, or a TccNo
                // repeated in the input, makes the counts differ, and Status is not set to true.
                if (certificates.Count != tccs.Count)
                {
                    response.StatusMessage = "Inconsistent record count. Please reload the page and try again.";
                    return response;
                }

                foreach (var tcc in tccs)
                {
                    // Single throws when two loaded certificates share this TccNo. The general
                    // catch then reports the message, and SaveChanges is never reached.
                    var certificate = certificates.Single(x => x.TccNo == tcc.TccNo);
                    certificate.IsApproved = tcc.ApprovalStatus;

                    var application = certificate.TccApplications.SingleOrDefault(x => x.IsValid);
                    if (application != null)
                    {
                        application.IsApproved = tcc.ApprovalStatus;
                        application.ApprovedBy = tcc.ApprovedBy;
                        application.ApprovedDate = DateTime.Now;
                        application.ApprovedComments = tcc.ApprovalComments;
                    }

                    // Only an explicit false takes the refusal path. The certificate is
                    // soft-deleted, and a valid application is invalidated and passed to the
                    // reversal procedure.
                    if (tcc.ApprovalStatus == false)
                    {
                        certificate.IsDeleted = true;
                        if (application != null)
                        {
                            application.IsValid = false;
                            _context.ProcessAssessmentPaymentMappingForReversalV2(_merchant.MerchantId, certificate.TaxPayerReferenceNumber,
                                application.TccApplicationId, tcc.ApprovedBy, tcc.ApprovalComments);
                        }
                    }
                }

                // One SaveChanges stores every decision together, so an exception earlier in the
                // loop leaves all of them unsaved.
                _context.SaveChanges();
                response.Status = true;
                response.StatusMessage = "Transaction Successful";
            }
            catch (DbEntityValidationException e)
            {
                var errorList = e.Humanize();
                response.StatusMessage = errorList.ToJsonString(true, true);
                CyveNoLog.Log.Error(errorList.ToJsonString(true, true));
                CyveNoLog.Log.ErrorException("DbEntityValidationException Exception", e);
            }
            catch (Exception exception)
            {
                response.StatusMessage = exception.Message;
                CyveNoLog.LogException(exception);
            }

            return response;
        }

        /// <summary>
        /// Sends the approved certificates that the older CyveNo has not received yet (SendApprovedTccInfoToOnlineOldCyveNo)
        /// and marks those it took. ResponseObject lists the certificates sent.
        /// </summary>
        public CyveNoResponse<List<string>> ProcessTccInformationToOldCyveNo()
        {
            var response = new CyveNoResponse<List<string>> { ResponseObject = new List<string>() };
            var failures = new List<string>();

            var certificates = _context.TaxCertificates
                .Where(x => x.MerchantId == _merchant.MerchantId && x.IsApproved == true && !x.IsDeleted && !x.IsDownloadToOldCyveNo)
                .ToList();

            foreach (var certificate in certificates)
            {
                var result = SendApprovedTccInfoToOnlineOldCyveNo(certificate.TccNo);
                // Any non-null StatusMessage counts as a failure, so the sender must leave the
                // message null on success. A failed certificate keeps its flag unset and is picked
                // up again on the next run.
                if (result.StatusMessage != null)
                {
                    failures.Add($"TCC {certificate.TccNo} was not sent: {result.StatusMessage}");
                    CyveNoLog.Log.Error(failures.Last());
                    continue;
                }

                certificate.IsDownloadToOldCyveNo = true;
                response.ResponseObject.Add(certificate.TccNo);
            }

            // There is no try/catch in this method, so an exception from the query, the sender or
            // this save reaches the caller.
            _context.SaveChanges();
            response.Status = true;
            // Example: three candidates with one failing give "2 of 3 approved Tax Clearance
            // Certificate(s) sent. TCC X was not sent: reason".
            response.StatusMessage = $"{response.ResponseObject.Count} of {certificates.Count} approved Tax Clearance Certificate(s) sent." +
                                     string.Concat(failures.Select(x => " " + x));
            return response;
        }
    }
}
