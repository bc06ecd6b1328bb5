using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Validation;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using GalriNo;
using GalriNo.EntityFramework.Extensions;
using GalriNo.Json.Extensions;
using Newtonsoft.Json;
using CyveNo.Core.Domain;
using CyveNo.Core.Logging;

namespace CyveNo.Data.Entity {
    public partial class EntityManager : DisposableObject {
        public async Task<CyveNoResponse> UpdateHighNetworthPayerStatusAsync(List<HighNetWorthTaxInfo> inputs) {
            var response = new CyveNoResponse();
            var highNet = new HighNetWorthEnumeration();
            try {
                var messages = new List<HighNetWorthTaxInfoResponse>();
                foreach (var item in inputs) {
                    var message = new HighNetWorthTaxInfoResponse();
                    var taxPayerReferenceNumber = item.TaxPayerReferenceNumber;
                    if (string.IsNullOrEmpty(taxPayerReferenceNumber)) {
                        response.StatusMessage = "Payer reference number is required.";
                        response.StatusCode = "-1";
                        response.Status = false;
                        message.TaxPayerReferenceNumber = taxPayerReferenceNumber;
                        message.StatusMessage = response.StatusMessage;
                        message.StatusCode = response.StatusCode;
                        messages.Add(message);
                        response.ResponseObject = response.ResponseObject = JsonConvert.SerializeObject(messages);
                    } else if (item.RequestType == (int)HighNetWorthRequestType.Undefined) {
                        response.StatusMessage = "Request type is required.";
                        response.StatusCode = "-1";
                        response.Status = false;
                        
                        message.TaxPayerReferenceNumber = taxPayerReferenceNumber;
                        message.StatusMessage = response.StatusMessage;
                        message.StatusCode = response.StatusCode;
                        messages.Add(message);
                        response.ResponseObject = response.ResponseObject = JsonConvert.SerializeObject(messages);
                    } else {
                        highNet = await _context.HighNetWorthEnumerations.FirstOrDefaultAsync(x => x.TaxPayerReferenceNumber == taxPayerReferenceNumber);
                        // Create Flag Request
                        if (item.RequestType == (int)HighNetWorthRequestType.Create) {
                            if (highNet == null) {
                                highNet = new HighNetWorthEnumeration {
                                    TaxPayerReferenceNumber = taxPayerReferenceNumber,
                                    MinimumIncome = item.MinimumIncome,
                                    IsValid = item.ProcessType == (int)HighNetWorthRequestProcessType.Request,
                                    DateCreated = DateTime.Now,
                                    CreateBy = item.ByWho,
                                    ProposedMinimumIncome = 0.00m
                                };
                                _context.HighNetWorthEnumerations.Add(highNet);
                            } else {
                                highNet.MinimumIncome = item.MinimumIncome > 0m ? item.MinimumIncome : highNet.MinimumIncome;
                                highNet.IsValid = item.ProcessType == (int)HighNetWorthRequestProcessType.Request;
                                highNet.CreateBy = item.ByWho;
                                highNet.ProposedMinimumIncome = item.ProposedMinimumIncome > 0m ? item.ProposedMinimumIncome : 0.00m;
                            }

                            response.StatusMessage = "Request process successfully.";
                            response.StatusCode = "1";
                            response.Status = true;
                            
                            message.TaxPayerReferenceNumber = taxPayerReferenceNumber;
                            message.StatusMessage = response.StatusMessage;
                            message.StatusCode = response.StatusCode;
                            messages.Add(message);
                            response.ResponseObject = response.ResponseObject = JsonConvert.SerializeObject(messages);


                            _context.SaveChanges();
                        }
                        // Update existing Flag Request
                        if (item.RequestType == (int)HighNetWorthRequestType.Update) {
                            if (highNet != null) {
                                // Minimum
                                if (item.ProposedMinimumIncome > 0m && item.MinimumIncome == 0m) {
                                    highNet.MinimumIncome = highNet.MinimumIncome > 0m ? highNet.MinimumIncome : 0.00m;
                                    highNet.ProposedMinimumIncome = item.ProposedMinimumIncome;
                                    highNet.UnFlaggedRequest = item.ProcessType == (int)HighNetWorthRequestProcessType.Request;
                                    highNet.IsValid = item.ProcessType == (int)HighNetWorthRequestProcessType.Request;
                                    highNet.UnFlaggedRequestDate = item.ProcessType == (int)HighNetWorthRequestProcessType.Request ? DateTime.Now : (DateTime?)null;
                                    highNet.UnFlaggedRequestBy = item.ProcessType == (int)HighNetWorthRequestProcessType.Request ? item.ByWho : null;
                                    highNet.UnFlaggedRequestApprovedBy = item.ProcessType == (int)HighNetWorthRequestProcessType.Process ? item.ByWho : null;
                                    highNet.UnFlaggedRequestApprovedDate = item.ProcessType == (int)HighNetWorthRequestProcessType.Process ? DateTime.Now : (DateTime?)null;
                                    highNet.IsUnFlaggedApproved = item.ProcessType == (int)HighNetWorthRequestProcessType.Process;
                                }

                                // Proposed 
                                if (item.MinimumIncome > 0m && item.ProposedMinimumIncome == 0m) {
                                    highNet.MinimumIncome = item.MinimumIncome;
                                    highNet.ProposedMinimumIncome = highNet.ProposedMinimumIncome > 0 ? highNet.ProposedMinimumIncome : 0.00m;
                                    highNet.UnFlaggedRequest = item.ProcessType == (int)HighNetWorthRequestProcessType.Request;
                                    highNet.IsValid = item.ProcessType == (int)HighNetWorthRequestProcessType.Request;
                                    highNet.UnFlaggedRequestDate = item.ProcessType == (int)HighNetWorthRequestProcessType.Request ? DateTime.Now : (DateTime?)null;
                                    highNet.UnFlaggedRequestBy = item.ProcessType == (int)HighNetWorthRequestProcessType.Request ? item.ByWho : null;
                                    highNet.UnFlaggedRequestApprovedBy = item.ProcessType == (int)HighNetWorthRequestProcessType.Process ? item.ByWho : null;
                                    highNet.UnFlaggedRequestApprovedDate = item.ProcessType == (int)HighNetWorthRequestProcessType.Process ? DateTime.Now : (DateTime?)null;
                                    highNet.IsUnFlaggedApproved = item.ProcessType == (int)HighNetWorthRequestProcessType.Process;
                                }
                                response.StatusMessage = "Request process successfully.";
                                response.StatusCode = "1";
                                response.Status = true;

                                message.TaxPayerReferenceNumber = taxPayerReferenceNumber;
                                message.StatusMessage = response.StatusMessage;
                                message.StatusCode = response.StatusCode;
                                messages.Add(message);
                                response.ResponseObject = response.ResponseObject = JsonConvert.SerializeObject(messages);
                                _context.SaveChanges();
                            } else {
                                response.StatusMessage = $"Payer reference {taxPayerReferenceNumber} not found.";
                                response.StatusCode = "-1";

                                message.TaxPayerReferenceNumber = taxPayerReferenceNumber;
                                message.StatusMessage = response.StatusMessage;
                                message.StatusCode = response.StatusCode;
                                messages.Add(message);
                                response.ResponseObject = response.ResponseObject = JsonConvert.SerializeObject(messages);

                                response.Status = false;
                            }
                        }
                        CyveNoLog.Log.Info(response);
                    }
                }

            } catch (DbEntityValidationException ex) {
                var message1 = ex.Humanize();
                response.StatusMessage = message1.ToJsonString(true);
                CyveNoLog.Log.Error(message1.ToJsonString(true));
                CyveNoLog.Log.ErrorException("DbEntityValidationException Exception", ex);
            } catch (Exception ex) {

                response.StatusMessage = ex.Message;
                response.Status = false;
                CyveNoLog.LogException(ex);
            }

            return response;
        }

        public async Task<CyveNoResponse> ResetAllHighNetworthPayersAsync() {
            var response = new CyveNoResponse();

            try {
                var highNetPersons = await _context.HighNetWorthEnumerations.ToListAsync();
                foreach (var person in highNetPersons) {
                    person.ProposedMinimumIncome = 0.00m;
                }
                var status = await _context.SaveChangesAsync();

                response.StatusMessage = status > 0 ? "All highNetWorth payers reset successfully." : "All highNetWorth payers reset failed.";
                response.StatusCode = status > 0 ? "1" : "-1";
                response.Status = status > 0;
                CyveNoLog.Log.Info(response);
            } catch (DbEntityValidationException ex) {
                var message1 = ex.Humanize();
                response.StatusMessage = message1.ToJsonString(true);
                CyveNoLog.Log.Error(message1.ToJsonString(true));
                CyveNoLog.Log.ErrorException("DbEntityValidationException", ex);
            } catch (Exception ex) {
                response.StatusMessage = ex.Message;
                CyveNoLog.LogException(ex);
            }

            return response;
        }

        private CyveNoResponse CheckDeclareIncome(decimal sentTotalIncome, string taxPayerReferenceNumber) {
            var response = new CyveNoResponse();

            // Check if there is previous assessment 
            var assessments = _context.Assessments.Where(x => x.MerchantId == _merchant.MerchantId && x.TaxPayerReferenceNumber == taxPayerReferenceNumber && x.IsValid && !x.IsDeleted && x.IsApproved == true);
            if (assessments.Any()) {
                var lastAssessment = assessments.OrderByDescending(x => x.AssessmentDate).First();
                if (sentTotalIncome < lastAssessment.GrossIncome) {
                    var highNetPerson = _context.HighNetWorthEnumerations.FirstOrDefault(x => x.TaxPayerReferenceNumber == taxPayerReferenceNumber);
                    if (highNetPerson != null) {
                        highNetPerson.MinimumIncome = 0.00m;
                        highNetPerson.ProposedMinimumIncome = lastAssessment.GrossIncome;
                        highNetPerson.UnFlaggedRequest = null;
                        highNetPerson.IsValid = true;
                        highNetPerson.UnFlaggedRequestApprovedBy = "System Override former Request.";
                        highNetPerson.UnFlaggedRequestApprovedDate = null;
                        highNetPerson.UnFlaggedRequestBy = null;
                        highNetPerson.UnFlaggedRequestDate = null;
                        highNetPerson.IsUnFlaggedApproved = null;
                        _context.SaveChanges();
                    } else {
                        var save = new HighNetWorthEnumeration {
                            TaxPayerReferenceNumber = taxPayerReferenceNumber,
                            MinimumIncome = 0.00m,
                            IsValid = true,
                            DateCreated = DateTime.Now,
                            CreateBy = "Admin",
                            ProposedMinimumIncome = lastAssessment.GrossIncome
                        };
                        _context.HighNetWorthEnumerations.Add(save);
                        _context.SaveChanges();
                    }
                    var highNetSlave = _context.HighNetWorthEnumerations.First(x => x.TaxPayerReferenceNumber == taxPayerReferenceNumber && x.IsValid);
                    return CheckHighNetworthOrLowIncomeStatus(highNetSlave, sentTotalIncome);
                }

                response.StatusMessage = "Payer currently declared gross income is greater or equal to the last declared income so proceed.";
                response.StatusCode = "-1";
                response.Status = true;
                return response;
            }
            response.StatusMessage = "Payer does not have any previous assessment so far. Proceed.";
            response.StatusCode = "-1";
            response.Status = true;
            return response;
        }

        public CyveNoResponse CheckHighNetworthOrLowIncomeStatus(HighNetWorthEnumeration highNetPerson, decimal sentTotalIncome) {
            var response = new CyveNoResponse();
            var culture = CultureInfo.InvariantCulture;

            try {
                // Input validation
                if (highNetPerson == null) {
                    response.StatusMessage = "Unable to verify high net worth status: Customer income threshold information is missing. Please ensure MinimumIncome or ProposedMinimumIncome values are provided.";
                    response.StatusCode = "1";
                    response.Status = false;
                    CyveNoLog.Log.Info(response);
                    return response;
                }

                // Determine which income threshold to use
                decimal incomeThreshold;
                string thresholdType;

                if (highNetPerson.ProposedMinimumIncome != null && highNetPerson.ProposedMinimumIncome.Value > 0m) {
                    incomeThreshold = highNetPerson.ProposedMinimumIncome.Value;
                    thresholdType = "Proposed Minimum";
                } else {
                    incomeThreshold = highNetPerson.MinimumIncome;
                    thresholdType = "Minimum";
                }

                // Validate the threshold exists and is positive
                if (incomeThreshold <= 0) {
                    response.StatusMessage = $"Invalid {thresholdType} Income value: {incomeThreshold.ToString("N2", culture)}";
                    response.StatusCode = "1";
                    response.Status = false;
                    CyveNoLog.Log.Info(response);
                    return response;
                }

                // Perform income comparison
                if (sentTotalIncome < incomeThreshold) {
                    response.StatusMessage = string.Format(culture, "Last declared {0} Income ({1:N2}) must be greater than or equal to the currently declared Income ({2:N2})", thresholdType, incomeThreshold, sentTotalIncome);
                    response.StatusCode = "1";
                    response.Status = false;
                } else {
                    response.StatusMessage = string.Format(culture, "Expected {0} Income ({1:N2}) is greater than or equal to the declared Income ({2:N2}); so proceed.", thresholdType, incomeThreshold, sentTotalIncome);
                    response.StatusCode = "0";
                    response.Status = true;
                }

            } catch (Exception ex) {
                // Log the exception with context
                CyveNoLog.Log.DebugException($"Error in CheckHighNetworthOrLowIncomeStatus: {ex.Message}", ex);

                // Return error response
                response.StatusMessage = "An error occurred while processing the request";
                response.StatusCode = "500";
                response.Status = false;
            }

            CyveNoLog.Log.Info(response);
            return response;
        }

        public CyveNoResponse CheckHighNetworthStatus(decimal sentTotalIncome, string payerReferenceNumber, string newTaxYearCommenceDate = "") {
            var response = new CyveNoResponse();

            try {
                if (string.IsNullOrWhiteSpace(payerReferenceNumber)) {
                    response.StatusMessage = "Payer reference number is required and cannot be null or empty.";
                    response.StatusCode = "400";
                    response.Status = false;
                    CyveNoLog.Log.Warn($"CheckHighNetworthStatus called with invalid payerReferenceNumber: '{payerReferenceNumber ?? "null"}'");
                    return response;
                }

                if (_context == null) {
                    response.StatusMessage = "Database context is not available.";
                    response.StatusCode = "500";
                    response.Status = false;
                    CyveNoLog.Log.Error("CheckHighNetworthStatus: _context is null");
                    return response;
                }

                if (!string.IsNullOrWhiteSpace(newTaxYearCommenceDate)) {
                    CyveNoResponse taxYearResetResponse = ProcessTaxYearReset(newTaxYearCommenceDate, sentTotalIncome, payerReferenceNumber);
                    if (taxYearResetResponse != null) {
                        return taxYearResetResponse;
                    }
                }

                List<HighNetWorthEnumeration> highNetWorthRecords = FetchHighNetWorthRecords(payerReferenceNumber);

                if (highNetWorthRecords == null || highNetWorthRecords.Count == 0) {
                    return CheckDeclareIncome(sentTotalIncome, payerReferenceNumber);
                }

                HighNetWorthEnumeration highNetPerson = highNetWorthRecords[0];

                if (highNetPerson == null) {
                    return CheckDeclareIncome(sentTotalIncome, payerReferenceNumber);
                }

                return CheckHighNetworthOrLowIncomeStatus(highNetPerson, sentTotalIncome);
            } catch (Exception ex) {
                CyveNoLog.Log.DebugException($"Unexpected error in CheckHighNetworthStatus for payer {payerReferenceNumber ?? "null"}: {ex.Message}", ex);

                response.StatusMessage = "An unexpected error occurred while processing high net worth status.";
                response.StatusCode = "500";
                response.Status = false;

                return response;
            }
        }

        // The day of the last tax year reset: the reset runs once on the commence day, so proposals made later that day stay.
        private static DateTime _taxYearResetDate;

        private CyveNoResponse ProcessTaxYearReset(string newTaxYearCommenceDate, decimal sentTotalIncome, string payerReferenceNumber) {
            DateTime parsedNewTaxYearCommenceDate;
            bool isValidDate = DateTime.TryParseExact(
                newTaxYearCommenceDate,
                "dd-MM-yyyy",
                CultureInfo.InvariantCulture,
                DateTimeStyles.None,
                out parsedNewTaxYearCommenceDate);

            if (!isValidDate) {
                CyveNoLog.Log.Warn($"Invalid date format for newTaxYearCommenceDate: '{newTaxYearCommenceDate ?? "null"}'. Expected format: dd-MM-yyyy");
                return null;
            }

            DateTime today = DateTime.Today;
            bool isTaxYearReset = today.Month == parsedNewTaxYearCommenceDate.Month &&
                                 today.Day == parsedNewTaxYearCommenceDate.Day;

            if (isTaxYearReset && _taxYearResetDate != today) {
                _taxYearResetDate = today;
                return ResetProposedMinimumIncomeForNewTaxYear(sentTotalIncome, payerReferenceNumber);
            }

            return null;
        }

        private CyveNoResponse ResetProposedMinimumIncomeForNewTaxYear(decimal sentTotalIncome, string payerReferenceNumber) {
            try {
                var allHighNetPersons = _context.HighNetWorthEnumerations
                    .Where(x => x.IsValid)
                    .ToList();

                if (allHighNetPersons == null || !allHighNetPersons.Any()) {
                    CyveNoLog.Log.Info($"High net worth reset check: No records found for merchant. Payer: {payerReferenceNumber ?? "null"}");
                    return null;
                }

                int updatedCount = 0;
                foreach (var person in allHighNetPersons) {
                    try {
                        if (person != null) {
                            person.ProposedMinimumIncome = 0.00m;
                            person.UnFlaggedRequest = false;
                            person.UnFlaggedRequestApprovedBy = null;
                            person.UnFlaggedRequestApprovedDate = null;
                            person.UnFlaggedRequestBy = null;
                            person.UnFlaggedRequestDate = null;
                            person.IsUnFlaggedApproved = null;
                            updatedCount++;
                        }
                    } catch (Exception ex) {
                        string personId = person != null ? person.HighNetWorthId.ToString() : "unknown";
                        CyveNoLog.Log.Error($"Error updating high net worth record ID {personId}: {ex.Message}");
                    }
                }

                int saveResult = _context.SaveChanges();
                CyveNoLog.Log.Info($"Tax year reset completed. Updated {saveResult} out of {updatedCount} high net worth records.");
            } catch (Exception ex) {
                CyveNoLog.Log.DebugException($"Error during tax year reset process: {ex.Message}", ex);
            }

            return null;
        }

        private List<HighNetWorthEnumeration> FetchHighNetWorthRecords(string payerReferenceNumber) {
            try {
                return _context.HighNetWorthEnumerations
                    .Where(x => x.TaxPayerReferenceNumber == payerReferenceNumber && x.IsValid)
                    .ToList();
            } catch (Exception ex) {
                CyveNoLog.Log.DebugException($"Error fetching high net worth records for payer {payerReferenceNumber ?? "null"}: {ex.Message}", ex);
                return new List<HighNetWorthEnumeration>();
            }
        }
    }
}
