/*
 * Handles incoming payments, matching them to assessments for tax clearance, and looking up tax
 * clearance certificates. Payment notifications are normalised one by one into
 * PaymentNormalisation rows tied to a taxpayer or tax agent. New rows are posted to the matching
 * ledger, then saved together. GetAvailableAssessments finds payers whose assessments are ready.
 * ValidateAssessmentPayment checks their ledger position. ProcessTaxPaymentAssessment records how
 * payments were applied, updates amounts used and flags the assessments. Certificate lookups read
 * TaxCertificates, limited to the current merchant unless its code is "SFIRS", and answer with
 * "200" or "404" status codes. Apart from the static GetAvailableAssessments, every method works
 * through the instance _context and _merchant.
 */
using GalriNo;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Validation;
using System.Linq;
using System.Threading.Tasks;
using GalriNo.Collections.Extensions;
using CyveNo.Core.Domain;
using CyveNo.Core.Domain.Dto;
using CyveNo.Core.Logging;
using GalriNo.Domain;
using GalriNo.Extensions;
using GalriNo.Json.Extensions;
using GalriNo.EntityFramework.Extensions;
using GalriNo.Utilities;

namespace CyveNo.Data.Entity
{
    public partial class EntityManager : DisposableObject
    {
        /// <summary>
        /// Processes a payment notification in order: normalise each recent payment, post only the
        /// new ones to a ledger, add them, then save once. Any exception is reported in
        /// StatusMessage with Status left unset.
        /// </summary>
        public async Task<CyveNoResponse<PaymentNotificationReponse>> InsertAndUpdatePaymentsAsync(PaymentNotificationRequest request)
        {
            var response = new CyveNoResponse<PaymentNotificationReponse>();

            try
            {
                //Normalise the payment , save the record and post to General Ledger

                //Normalize every payment passed
                var payNorms = new List<PaymentNormalisation>();
                foreach (var pay in request.Payments)
                {
                    // A payment is kept only if its year is no earlier than three years before the
                    // current year. If the current year is Y, a payment dated in Y-3 is kept and
                    // one dated in Y-4 is skipped. Skipped payments are not saved and do not
                    // appear in the response.
                    if((DateTime.Today.Year - 3) <= pay.PaymentDate.Year)
                    {
                        // Each payment is awaited in turn rather than in parallel, because every
                        // call queries the same _context and an EF context supports only one
                        // operation at a time.
                        var paymentNorm = await ProcessPaymentNormalisationAsync(pay);
                        payNorms.Add(paymentNorm);
                    }
                }

                //Only new payments are posted and added
                var paymentNormsHeldToCheck = payNorms.Where(x => x.PaymentId == 0).ToList();


                // Only records with PaymentId 0, never saved before, reach the ledgers and
                // AddRange. Existing records were loaded tracked and edited in place, so
                // SaveChanges updates them without a second ledger posting. Records with a
                // taxpayer reference go to the general ledger.
                if (paymentNormsHeldToCheck.Any(x => !string.IsNullOrWhiteSpace(x.TaxPayerReferenceNumber)))
                {
                    _context.PostToGeneralLedger(paymentNormsHeldToCheck.Where(x => !string.IsNullOrWhiteSpace(x.TaxPayerReferenceNumber)).MapToGeneralLedgerDto());
                }

                // Records linked to a tax agent go to the agent ledger instead. A new record gets
                // only one of the two references, and a record matching neither payer type is
                // saved without any ledger posting.
                if (paymentNormsHeldToCheck.Any(x => !string.IsNullOrWhiteSpace(x.TaxAgentReferenceNumber)))
                {
                    _context.PostToTaxAgentLedger(paymentNormsHeldToCheck.Where(x => !string.IsNullOrWhiteSpace(x.TaxAgentReferenceNumber)).MapToTaxAgentLedgerDto());
                }



                _context.PaymentNormalisations.AddRange(paymentNormsHeldToCheck);

                //save change
                _context.SaveChanges();

                // The response lists every normalised payment, new or updated, with the same
                // success message. Payments dropped by the year filter are absent from the list.
                response.Status = true;
                response.StatusMessage = "Transaction Successful";
                response.ResponseObject = new PaymentNotificationReponse
                {
                    MerchantCode = request.MerchantCode,
                    Payments = payNorms.Select(x => new CollectionReportResponseDto
                    {
                        PaymentRefNumber = x.PaymentReferenceNumber,
                        Status = true,
                        StatusMessage = response.StatusMessage

                    }).ToList()

                };
            }
            catch (DbEntityValidationException e)
            {
                // Validation failures are flattened to name/value pairs and returned as JSON, and
                // the same text is logged.
                var humanized = e.Humanize();
                response.StatusMessage = humanized.ToJsonString(true, true);
                CyveNoLog.Log.Error(humanized.ToJsonString(true, true));
                CyveNoLog.Log.ErrorException("DbEntityValidationException Exception", e);

            }
            catch (Exception exc)
            {
                response.StatusMessage = exc.Message;
                CyveNoLog.LogException(exc);
            }

            return response;
        }
        /// <summary>
        /// Builds or refreshes the normalisation row for one payment. The payer reference is tried
        /// as a taxpayer UTIN first, and as a tax agent UTIN only when no taxpayer matches. An
        /// existing row for this merchant and payment reference is reused; otherwise a new one is
        /// started.
        /// </summary>
        private async Task<PaymentNormalisation> ProcessPaymentNormalisationAsync(CollectionReportDto x)
        {
            TaxAgent tagent = null;
            var tpayer = await _context.TaxPayers.FirstOrDefaultAsync(a =>a.PayerUtin ==  x.PayerReferenceNumber);

            if (tpayer ==null)
            {
                tagent = await _context.TaxAgents.FirstOrDefaultAsync(a => a.TaxAgentUtin == x.PayerReferenceNumber);
            }

            // On every call the payment fields are overwritten from the notification, so a
            // repeated notification updates the stored row rather than duplicating it. Text fields
            // are upper-cased, and null values stay null.
            var paymentNormalisation = await _context.PaymentNormalisations.FirstOrDefaultAsync(a => a.MerchantId == _merchant.MerchantId && a.PaymentReferenceNumber == x.PaymentRefNumber) ?? new PaymentNormalisation();
            paymentNormalisation.MerchantId = _merchant.MerchantId;
            paymentNormalisation.PaymentReferenceNumber = x.PaymentRefNumber;
            paymentNormalisation.PaymentDate = x.PaymentDate;
            paymentNormalisation.PayerName = x.PayerName?.ToUpper();
            paymentNormalisation.PayerUtin = x.PayerReferenceNumber;
            paymentNormalisation.ReceiptNo = x.ReceiptNo?.ToUpper();
            paymentNormalisation.Amount = x.Amount ;
            paymentNormalisation.RevenueCode = x.RevenueCode?.ToUpper();
            paymentNormalisation.RevenueName = x.RevenueName?.ToUpper();
            paymentNormalisation.CreatedBy = "SYSTEM";

            // CreatedDate is set only on a new, unsaved row (PaymentId 0), so a re-notified
            // payment keeps its original creation time.
            if (paymentNormalisation.PaymentId == 0)
            {
                paymentNormalisation.CreatedDate = DateTime.Now;
            }

            // If the reference matched both a taxpayer and an agent, the taxpayer wins, since the
            // agent lookup never ran.
            if (tpayer != null)
            {
                paymentNormalisation.TaxPayerReferenceNumber = tpayer.TaxPayerReferenceNumber;
            }
            else if (tagent != null)
            {
                paymentNormalisation.TaxAgentReferenceNumber = tagent.TaxAgentReferenceNumber;
            }

            return paymentNormalisation;
        }
        public List<PayerAssessmentDetails> GetAssessmentsForTccProcessing(string taxPayerReferenceNumber, int periodId)
        {
            return _context.GetAssessmentsForTccProcessing(_merchant.MerchantId, taxPayerReferenceNumber, periodId)
                .MapToPayerAssessmentDetails().ToList();

        }


        /// <summary>
        /// Static, so it opens its own context, which the using block disposes on exit. The query
        /// must therefore be run with ToList before returning. It finds payers whose valid,
        /// approved, undeleted and not-yet-normalised assessments fall in the current TCC year
        /// list.
        /// </summary>
        public static List<PayerVwAssessments> GetAvailableAssessments()
        {
            using (var context = DataContextHelper.CurrentContext)
            {
                var tccList = context.GetCurrentTccAssessmentYearList();
                var periodList = tccList.Select(x => x.Value);

                // The current period is the entry with the greatest Name. First throws
                // InvalidOperationException when the year list is empty, and this method does not
                // catch it.
                var currentPeriod = tccList.OrderByDescending(x => x.Name).First();

                var by = context.Assessments.Include(x => x.TaxPayer).Include(x=>x.Merchant)
                    .Where(assess => assess.IsValid && assess.IsApproved == true && !assess.IsDeleted  //Valid and Approved
                                     && periodList.Contains(assess.PeriodID) //Tax Commensurate         
                                     && !assess.IsPaymentNormalise); //Payment Not Normalised


                // Groups the qualifying assessments by merchant, taxpayer reference and UTIN, and
                // keeps only groups of exactly three: a payer with two or four is left out. Every
                // resulting entry carries the same PeriodId and TaxYear from the current period.
                return by.GroupBy(g => new
                    {g.MerchantId, g.TaxPayerReferenceNumber, g.TaxPayer.PayerUtin})
                    .Where(grp => grp.Count() == 3) //All Assessments
                    .Select(grp => new PayerVwAssessments
                    {
                        MerchantId = grp.Key.MerchantId,
                        TaxPayerReferenceNumber = grp.Key.TaxPayerReferenceNumber,
                        Utin = grp.Key.PayerUtin,
                        PeriodId = currentPeriod.Value,
                        TaxYear = currentPeriod.Name,
                        Assessments = grp.Select(x => new PayerVwAssessments.PayerAssessDetails
                        {
                            AssessmentId = x.AssessmentId,
                            AssessmentNo = x.AssessmentNo,
                            TaxYear = x.AssessmentYear,
                            AssessmentAmount = x.TaxPayable
                        })
                    }).ToList();

            }

        }

        public GeneralLedger GetLastGeneralLedgerTransaction(string taxPayerReferenceNumber)
        {
            return _context.GetLastGeneralLedgerTransaction(_merchant.MerchantId, taxPayerReferenceNumber);
        }

        /// <summary>
        /// Passes a payer's assessments only after three checks: a ledger exists, its latest
        /// balance is not negative, and there is one debit row for each assessment number. Status
        /// becomes true only after all three pass, and ReferenceNumber is filled in either way.
        /// </summary>
        public CyveNoResponse ValidateAssessmentPayment(PayerVwAssessments payerAssessment)
        {
            var response = new CyveNoResponse { ReferenceNumber = payerAssessment.TaxPayerReferenceNumber };

            var lastgl = _context.GetLastGeneralLedgerTransaction(payerAssessment.MerchantId, payerAssessment.TaxPayerReferenceNumber);
            if (lastgl == null)
            {
                response.StatusMessage = "No Ledger Record found";
                return response;
            }

            if (lastgl.Balance < decimal.Zero)
            {
                // The shortfall is shown as a positive amount in N format. A balance of -1500
                // appears as 1,500.00 under a culture that groups digits with commas.
                response.StatusMessage = $"Payer has pending liabilities of ({Math.Abs(lastgl.Balance):N})";
                return response;
            }

            var assessList = payerAssessment.Assessments.Select(x => x.AssessmentNo).ToList();
            var gl = _context.GeneralLedgers.Where(x => x.MerchantId == payerAssessment.MerchantId && x.TaxPayerReferenceNumber == payerAssessment.TaxPayerReferenceNumber && assessList.Contains(x.ReferenceNo)).ToList();


            // Counts ledger rows with a positive Debit, null read as 0, whose ReferenceNo is one
            // of the assessment numbers. With three assessments but only two debited rows, the
            // counts differ and the check fails.
            if (gl.Where(x=>x.Debit.ToDecimalOrDefault(0) > 0).ToList().Count != assessList.Count)
            {
                response.StatusMessage = "Incomplete assessment records detected";
                return response;
            }


            response.Status = true;

            return response;
        }

        public List<PaymentNormDto> GetPayerAvailablePayments(string taxPayerReferenceNumber)
        {
            return _context.GetPayerAvailablePayments(_merchant.MerchantId, taxPayerReferenceNumber);

        }

        /// <summary>
        /// Passes straight through to the context's processing for an explicit period and a list of
        /// mappings built by the caller.
        /// </summary>
        public CyveNoResponse ProcessTaxPaymentAssessment(string taxPayerReferenceNumber, int periodId, List<AssessmentPaymentMapping> assessmentPaymentMappings, string createdBy)
        {
            return _context.ProcessTaxPaymentAssessment(taxPayerReferenceNumber, periodId, assessmentPaymentMappings, createdBy);
        }

        /// <summary>
        /// Records one batch that ties the payer's assessments to the payments applied to them. It
        /// updates each payment's used amount, flags the assessments as normalised and saves.
        /// ReferenceNumber is set only on success.
        /// </summary>
        public CyveNoResponse ProcessTaxPaymentAssessment(PayerVwAssessments payerAssess)
        {
            var response = new CyveNoResponse();
            try
            {

                // The batch number joins UTIN, tax year and the local time to the second. UTIN
                // "U1" and tax year T give "U1/T/" followed by 14 digits, so two runs for the same
                // payer in the same second share a number.
                var refno = $"{payerAssess.Utin}/{payerAssess.TaxYear}/{DateTime.Now:yyyyMMddHHmmss}";

                var taxpayAssess = new TaxPaymentAssessment
                {
                    TaxPayerReferenceNumber = payerAssess.TaxPayerReferenceNumber,
                    PeriodID = payerAssess.PeriodId,
                    TaxYear = payerAssess.TaxYear,
                    BatchNumber = refno,
                    CreatedBy = "SYSTEM",
                    CreatedDate = DateTime.Now
                };

                // One log row is written per payment detail under each assessment, so an
                // assessment paid from two receipts gets two rows.
                foreach (var ass in payerAssess.AssessmentPaymentMappings)
                {
                    foreach (var pay in ass.PaymentDetails)
                    {
                        var logs = new TaxPaymentAssessmentLog
                        {
                            AssessmentId = ass.AssessmentId,
                            AssessmentNo = ass.AssessmentNo,
                            AssessmentAmount = pay.AssessmentAmount,
                            AssessmentBalance = pay.AssessmentBalance,
                            PaymentAmount = pay.PaymentAmount,
                            PaymentBalance = pay.PaymentBalance,
                            SequenceNo = pay.SequenceNo,
                            IsPaymentNormalised = true,
                            PaymentId = pay.PaymentId
                        };


                        taxpayAssess.TaxPaymentAssessmentLogs.Add(logs);
                    }
                }

                //Only for payment used
                var pmllist = (payerAssess.AssessmentPaymentMappings.SelectMany(x => x.PaymentDetails)
                    .GroupBy(a => a.PaymentRefNumber)
                    .Select(grp => new NameValue<decimal>
                    {
                        Name = grp.Key,
                        Value = grp.Sum(x => Math.Abs(x.PaymentBalance - x.PaymentAmount))
                    })).ToList();

                // The amount used per payment reference is the sum of |PaymentBalance −
                // PaymentAmount| over all details with that reference. Details with amount 1000
                // and balance 400 give 600. A second detail for the same reference with amount 300
                // and balance 100 adds 200, for a total of 800.
                _context.UpdatePaymentNormalisationAmountUsed(pmllist);


                //List of Assessnent Nos nd Receipt Nos
                var alist = payerAssess.AssessmentPaymentMappings.GroupBy(a => a.AssessmentId)
                            .Select(grp => new NameValue<long>
                            {
                                Value = grp.Key,
                                Name = grp.SelectMany(x => x.PaymentDetails)
                                    .ToDelimitedString(x => x.ReceiptNo, ",")
                            }).ToList();


                //Okay Noq Flag Assessment
                _context.NormaliseAssessments(alist);
                // Before this point, NormaliseAssessments was given each assessment id with the
                // receipt numbers of its payment details joined by commas, for example "R1,R2".
                // The batch and its logs are then added and saved.
                _context.TaxPaymentAssessments.Add(taxpayAssess);
                _context.SaveChanges();
                response.Status = true;

                response.ReferenceNumber = payerAssess.TaxPayerReferenceNumber;


            }
            catch (DbEntityValidationException e)
            {
                var humanized = e.Humanize();
                response.StatusMessage = humanized.ToJsonString(true, true);
                CyveNoLog.Log.Error(humanized.ToJsonString(true, true));
                CyveNoLog.Log.ErrorException("DbEntityValidationException Exception", e);

            }
            catch (Exception exc)
            {
                response.StatusMessage = exc.Message;
                CyveNoLog.LogException(exc);
            }
            return response;
        }


        /// <summary>
        /// Offers the TCC years from open, active fiscal periods, leaving out the period for the
        /// current calendar year. A period with TaxYear N is listed as N+1 with its PeriodID as the
        /// value, newest first.
        /// </summary>
        public List<NameValue<int, int>> GetTccYears()
        {
            return _context.FiscalPeriods.Where(x => x.IsOpen && x.IsActive && x.TaxYear != DateTime.Today.Year)
                .Select(x => new NameValue<int, int>()
                {
                    Name = x.TaxYear + 1,
                    Value = x.PeriodID
                }).OrderByDescending(x=>x.Name).ToList();

        }

        /// <summary>
        /// Get TCC Details from database via TaxCertificate table
        /// </summary>
        /// <param name="tccNo"></param>
        /// <returns></returns>
        public async Task<List<TccInfo>> GetTccDetailsByTccNoAsyn(string tccNo)
        {
            //get from database
            var query = _context.TaxCertificates.Where(x => x.TccNo.ToLower() == tccNo.Trim().ToLower());

            // With any merchant code other than "SFIRS", the search is limited to the current
            // merchant. Under that code, certificates from every merchant are searched.
            if (_merchant.Code != "SFIRS")
            {
                query = query.Where(x => x.MerchantId == _merchant.MerchantId);
            }

            // The match on TccNo is case-insensitive and uses the trimmed input. When several
            // certificates share the number, the most recently created one is used.
            query = query.OrderByDescending(x => x.CreatedDate);
            var taxCert = await query.FirstOrDefaultAsync();

            // The list holds exactly one entry, even when no certificate matches; every field is
            // then null. TaxAgentPayerId is filled with the taxpayer reference, the same value as
            // TaxPayerReferenceNo.
            List<TccInfo> TccMapping = new List<TccInfo>
            {
                new TccInfo
                {
                    Id = taxCert?.TccId.ToString(),
                    TccNo = taxCert?.TccNo,
                    PayerName = taxCert?.TaxPayer.PayerName,
                    PayerUtin = taxCert?.Utin,
                    TaxPayerReferenceNo = taxCert?.TaxPayerReferenceNumber,
                    TaxAgentPayerId = taxCert?.TaxPayerReferenceNumber,
                    TaxAgentUtin = taxCert?.TaxPayer.TaxAgent?.TaxAgentUtin,
                    TaxAgentName = taxCert?.TaxPayer.TaxAgent?.TaxAgentName,
                    TaxYear = taxCert?.TaxYear,
                    Description = taxCert?.IncomeSource
                }
            };
            return TccMapping;
        }

        /// <summary>
        /// Looks up one certificate by number and returns it with the payer and agent loaded
        /// eagerly. The result is status "200" with the DTO, or "404" with null Data when nothing
        /// matches.
        /// </summary>
        public async Task<ResponseData<TaxCertificateDto>> VerifyTccDetailsByTccNoAsynAsync(string tccNo)
        {
            //get from database
            var query = _context.TaxCertificates.Include(x => x.TaxPayer).Include(x => x.TaxPayer).Include(x => x.TaxPayer.TaxAgent)
                                                .Where(x => x.TccNo.ToLower() == tccNo.Trim().ToLower());

            if (_merchant.Code != "SFIRS")
            {
                query = query.Where(x => x.MerchantId == _merchant.MerchantId);
            }

            query = query.OrderByDescending(x => x.CreatedDate);
            var taxCert = await query.FirstOrDefaultAsync();

            // ExpiryDate is one year after CreatedDate. AssessmentNumber is the first valid
            // assessment for the same taxpayer and period, fetched with a separate query; it is
            // null if there is none.
            var TccMapping = taxCert == null ? null : new TaxCertificateDto
            {
                Id = taxCert.TccId.ToString(),
                TccNo = taxCert.TccNo,
                PayerName = taxCert.TaxPayer.PayerName,
                PayerUtin = taxCert.Utin,
                TaxPayerReferenceNo = taxCert.TaxPayerReferenceNumber,
                TaxPayerReferenceNumber = taxCert.TaxPayerReferenceNumber, MerchantCode = _merchantCode,
                TaxAgentPayerId = taxCert.TaxPayerReferenceNumber,
                TaxAgentUtin = taxCert.TaxPayer.TaxAgent?.TaxAgentUtin,
                TaxAgentName = taxCert.TaxPayer.TaxAgent?.TaxAgentName,
                TaxYear = taxCert.TaxYear,
                Description = taxCert.IncomeSource,
                AssessmentNumber = _context.Assessments.Where(a => a.TaxPayerReferenceNumber == taxCert.TaxPayerReferenceNumber && a.PeriodID == taxCert.PeriodID && a.IsValid).Select(a => a.AssessmentNo).FirstOrDefault(),
                IssueDate = taxCert.CreatedDate,
                ExpiryDate = taxCert.CreatedDate.AddYears(1),
                Payer = $"{taxCert.TaxPayer.TaxPayerName} ({taxCert.TaxPayer.PayerUtin})",
            };
            ResponseData<TaxCertificateDto> responseData = null;
            if (taxCert != null)
            {
                responseData = new ResponseData<TaxCertificateDto>
                {
                    ProxyRefId = TccMapping.TaxAgentUtin,
                    StatusCode = "200",
                    Message = "TCC Found and Validated",
                    Data = TccMapping
                };
            }
            else
            {
                responseData = new ResponseData<TaxCertificateDto>
                {
                    StatusCode = "404",
                    Message = "TCC not found or Invalid!",
                    Data = TccMapping
                };

            }
            return responseData;
        }

        /// <summary>
        /// Lists approved certificates, newest first, for either a direct payer or an agent. The
        /// optional taxYear is compared against TaxYear as text.
        /// </summary>
        public async Task<ResponseData<List<TaxCertificateDto>>> DisplayTccHistoryAsyn(string taxAgentUtin, string payerType, string taxYear = null)
        {
            //get from database
            var query = _context.TaxCertificates.Where(x => x.IsApproved == true).AsQueryable();

            if (_merchant.Code != "SFIRS")
            {
                query = query.Where(x => x.MerchantId == _merchant.MerchantId );
            }


            // A payerType containing "individual" or "corporate", in any case, matches
            // certificates whose own Utin equals taxAgentUtin; "Corporate Body" takes this path.
            // Any other payerType matches by the UTIN of the payer's tax agent. A null payerType
            // throws, and nothing in this method catches it.
            if (payerType.ToLower().Contains("individual") || payerType.ToLower().Contains("corporate"))
            {

                if (taxYear != null)
                    query = query.Where(x => x.Utin == taxAgentUtin && x.TaxYear.ToString() == taxYear).AsQueryable();
                else
                    query = query.Where(x => x.Utin == taxAgentUtin).AsQueryable();
            }
            else
            {
                if (taxYear != null)
                    query = query.Where(x => x.TaxPayer.TaxAgent.TaxAgentUtin == taxAgentUtin && x.TaxYear.ToString() == taxYear).AsQueryable();
                else
                    query = query.Where(x => x.TaxPayer.TaxAgent.TaxAgentUtin == taxAgentUtin).AsQueryable();
            }



            query = query.OrderByDescending(x => x.CreatedDate);
            var taxCerts = await query.ToListAsync();


            var list = new List<TaxCertificateDto>();

            foreach (var taxCert in taxCerts)
            {
                TaxCertificateDto TccMapping = new TaxCertificateDto
                {
                    Id = taxCert.TccId.ToString(),
                    TccNo = taxCert.TccNo,
                    PayerName = taxCert.TaxPayer.PayerName,
                    PayerUtin = taxCert.Utin,
                    TaxPayerReferenceNo = taxCert.TaxPayerReferenceNumber,
                    TaxPayerReferenceNumber = taxCert.TaxPayerReferenceNumber, MerchantCode = _merchantCode,
                    TaxAgentPayerId = taxCert.TaxPayerReferenceNumber,
                    TaxAgentUtin = taxCert.TaxPayer.TaxAgent?.TaxAgentUtin,
                    TaxAgentName = taxCert.TaxPayer.TaxAgent?.TaxAgentName,
                    TaxYear = taxCert.TaxYear,
                    Description = taxCert.IncomeSource
                };

                list.Add(TccMapping);

            }

            ResponseData<List<TaxCertificateDto>> responseData = null;
            // An empty result is returned as "404" with an empty list rather than null.
            if (list.Count > 0)
            {
                responseData = new ResponseData<List<TaxCertificateDto>>
                {
                    ProxyRefId = list.Count > 0 ? list.FirstOrDefault().ProxyRefId : taxAgentUtin,
                    StatusCode = "200",
                    Message = "TCC Information list Found and Validated",
                    Data = list
                };
            }
            else
            {
                responseData = new ResponseData<List<TaxCertificateDto>>
                {
                    StatusCode = "404",
                    Message = "TCC not found or Invalid!",
                    Data = list
                };

            }
            return responseData;
        }
        /// <summary>
        /// Works like DisplayTccHistoryAsyn but without the IsApproved filter, and loads the payer
        /// and agent eagerly. It also adds the assessment number, issue and expiry dates and a
        /// payer label to each entry.
        /// </summary>
        public async Task<ResponseData<List<TaxCertificateDto>>> GetDisplayTccHistoryAsyn(string taxAgentUtin, string payerType, string taxYear = null)
        {
            //get from database
            var query = _context.TaxCertificates.Include(x => x.TaxPayer).Include(x => x.TaxPayer).Include(x => x.TaxPayer.TaxAgent)
                                                .AsQueryable();

            if (_merchant.Code != "SFIRS")
            {
                query = query.Where(x => x.MerchantId == _merchant.MerchantId);
            }


            if (payerType.ToLower().Contains("individual") || payerType.ToLower().Contains("corporate"))
            {

                if (taxYear != null)
                    query = query.Where(x => x.Utin == taxAgentUtin && x.TaxYear.ToString() == taxYear).AsQueryable();
                else
                    query = query.Where(x => x.Utin == taxAgentUtin).AsQueryable();
            }
            else
            {
                if (taxYear != null)
                    query = query.Where(x => x.TaxPayer.TaxAgent.TaxAgentUtin == taxAgentUtin && x.TaxYear.ToString() == taxYear).AsQueryable();
                else
                    query = query.Where(x => x.TaxPayer.TaxAgent.TaxAgentUtin == taxAgentUtin).AsQueryable();
            }



            query = query.OrderByDescending(x => x.CreatedDate);
            var taxCerts = await query.ToListAsync();


            var list = new List<TaxCertificateDto>();
            foreach (var taxCert in taxCerts)
            {
                // Each certificate's AssessmentNumber runs its own query inside the loop, so N
                // certificates cost N extra queries after the list is loaded.
                TaxCertificateDto TccMapping = new TaxCertificateDto
                {
                    Id = taxCert.TccId.ToString(),
                    TccNo = taxCert.TccNo,
                    PayerName = taxCert.TaxPayer.PayerName,
                    PayerUtin = taxCert.Utin,
                    TaxPayerReferenceNo = taxCert.TaxPayerReferenceNumber,
                    TaxPayerReferenceNumber = taxCert.TaxPayerReferenceNumber, MerchantCode = _merchantCode,
                    TaxAgentPayerId = taxCert.TaxPayerReferenceNumber,
                    TaxAgentUtin = taxCert.TaxPayer.TaxAgent?.TaxAgentUtin,
                    TaxAgentName = taxCert.TaxPayer.TaxAgent?.TaxAgentName,
                    TaxYear = taxCert.TaxYear,
                    Description = taxCert.IncomeSource,
                    AssessmentNumber = _context.Assessments.Where(a => a.TaxPayerReferenceNumber == taxCert.TaxPayerReferenceNumber && a.PeriodID == taxCert.PeriodID && a.IsValid).Select(a => a.AssessmentNo).FirstOrDefault(),
                    IssueDate = taxCert.CreatedDate,
                    ExpiryDate = taxCert.CreatedDate.AddYears(1),
                    Payer = $"{taxCert.TaxPayer.TaxPayerName} ({taxCert.TaxPayer.PayerUtin})",
                };

                list.Add(TccMapping);

            }

            ResponseData<List<TaxCertificateDto>> responseData = null;
            if (list.Count > 0)
            {
                responseData = new ResponseData<List<TaxCertificateDto>>
                {
                    ProxyRefId = list.Count > 0 ? list.FirstOrDefault().ProxyRefId : taxAgentUtin,
                    StatusCode = "200",
                    Message = "TCC Information list Found and Validated",
                    Data = list
                };
            }
            else
            {
                responseData = new ResponseData<List<TaxCertificateDto>>
                {
                    StatusCode = "404",
                    Message = "TCC not found or Invalid!",
                    Data = list
                };

            }
            return responseData;
        }

        /// <summary>
        /// Returns every income source classification except the one with id 7, mapped to item
        /// DTOs.
        /// </summary>
        public async Task<IEnumerable<IncomeSourceClassifyItem>> GetIncomeSourceClassificationForDAPayers()
        {
            return await _context.IncomeSourceClassifications.Where(x => x.IncomeSourceClassifyId != 7).Select(x => new IncomeSourceClassifyItem() { IncomeSourceClassifyItemId = x.IncomeSourceClassifyId, IncomeSourceClassifyItemName = x.IncomeSourceClassifyName, IncomeSourceClassifyItemDescription = x.IncomeSourceDefinition }).ToListAsync();
        }
        /// <summary>
        /// Loads all valid, undeleted assessments of the payer in the current merchant, newest year
        /// first, and keeps the first three. Take runs after ToList, so every matching row is
        /// fetched before the list is cut.
        /// </summary>
        public IEnumerable ApprovedAssessments1(string taxPayerReferenceNumber)
        {
            return _context.Assessments.Where(x => x.MerchantId == _merchant.MerchantId && x.IsValid && !x.IsDeleted && x.TaxPayerReferenceNumber == taxPayerReferenceNumber).OrderByDescending(x => x.AssessmentYear).ToList().Take(3);

        }
    }
}
