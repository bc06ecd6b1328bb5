/*
 * Processes a merchant's uploaded employee tax returns and reports the outcome by email. Run loads
 * a returns summary, checks its rows for duplicate staff ids or UTINs, and resolves each payer,
 * first from local records and then from a remote service in batches. It then computes tax per
 * row, registers payers that have no local id, and hands the summary to annual or monthly
 * processing. Run sets the merchant, entity manager, summary and agent fields that every later
 * step reads, so it must be called before the other members. Rows that fail are exported to an
 * Excel attachment.
 */
using GalriNo;
using GalriNo.Collections.Extensions;


using GalriNo.Extensions;
using GalriNo.IO.Extensions;
using GalriNo.Linq.Extensions;
using GalriNo.Utilities;
using GalriNo.WebApi.Clients;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using CyveNo.Core.Domain;
using CyveNo.Core.Domain.Dto;
using CyveNo.Core.Domain.Tax;
using CyveNo.Core.Domain.ViewModel;
using CyveNo.Core.Logging;
using CyveNo.Core.Mail;
using CyveNo.Core.Utilities;
using CyveNo.Data;
using CyveNo.Data.Entity;
using CyveNo.Service.Extensions;
using CyveNo.Service.Mail;
using CyveNo.Service.Mail.Models;
using CyveNo.Service.Organisation.Dto;

namespace CyveNo.Service.Organisation
{
    /// <summary>
    /// One instance can process several merchants in turn. Run resets the per-run lists, and
    /// disposing the instance releases the current EntityManager.
    /// </summary>
    public class AnnualTaxReturnService : DisposableObject
    {
        private string _merchantCode;
        private string _taxAgentReferenceNumber;
        private EntityManager _entityManager;
        /// <summary>
        /// Payer lookups keyed by ReferenceNumber, which holds the UTIN. They are filled by
        /// FetchAndManagePayerInformation and read by IsPayerValid and SavePayerRegistration. Run
        /// clears the list so entries from an earlier merchant do not carry over.
        /// </summary>
        private List<CyveNoResponse<TaxPayerDto>> _taxPayeResponseList = new List<CyveNoResponse<TaxPayerDto>>();
        private EmployeeAnnualReturnsTempSummary _employeeSummary;
        /// <summary>
        /// Rows written to the error spreadsheet. It stays null when every row passes, and then no
        /// attachment is built.
        /// </summary>
        private List<EmployeeAnnualReturnsTemp> _recordExportList;
        /// <summary>
        /// Unresolved UTINs go to the remote service in groups of this size. For example, 250
        /// unknown UTINs become three calls of 100, 100 and 50.
        /// </summary>
        private const int BatchSize = 100;


        /// <summary>
        /// Loops over every merchant. For each one it runs the stored procedure with the merchant
        /// code and then calls Run for that merchant with summary id 1.
        /// </summary>
        public void GetRecordForAnnualReturnPush()
        {
            CyveNoLog.Log.Debug("Annual Returns Failed Job Started");

            var merchants = EntityManager.GetMerchants();

            foreach (var merchant in merchants)
            {
                CyveNoLog.Log.DebugFormat("Processing Approved Tcc to Push Online based on Merchant Through HangfireJobHourly::{merchantName}", merchant.Name);
               
                // The previous merchant's manager is disposed before it is replaced, so only one
                // is open at a time.
                _entityManager?.Dispose();
                _entityManager = new EntityManager(merchant.Value);

                const string q = "[dbo].[SelectApprovedTCCAndPushOnline]";
                var cmd = new SqlCommand(q) { CommandType = CommandType.StoredProcedure };
                cmd.Parameters.AddWithValue("@MerchantCode", Convert.ToString(merchant.Value));

                DBUtility.SqlSelectDataSet(cmd, Constants.Conn).ToString();
                
                Run(merchant.Value, 1);
            }
        }


        /// <summary>
        /// Throws a plain Exception when the merchant code is unknown or no summary exists for the
        /// id. Otherwise it fills the shared fields in order and continues.
        /// </summary>
        public void Run(string merchantCode, long employeeTempSummaryId)
        {
            CyveNoLog.Log.InfoFormat("Job Started {taxAgentReferenceNumber}", _taxAgentReferenceNumber);
            var response = new CyveNoResponse();

            _merchantCode = merchantCode;
            _taxPayeResponseList.Clear();
            _recordExportList = null;

            // The code is checked before an EntityManager is built from it.
            if (!EntityManager.IsMerchantValid(_merchantCode))
            {
                response.StatusMessage = "Transaction initialization failed. Unknown merchant code : " + _merchantCode;
                CyveNoLog.Log.Warn(response.StatusMessage);
                throw new Exception(response.StatusMessage);
            }


            // Create new instance of Entity Manager
            _entityManager?.Dispose();
            _entityManager = new EntityManager(_merchantCode);
            _employeeSummary = _entityManager.GetEmployeeAnnualReturnsTempSummary(employeeTempSummaryId);

            if (_employeeSummary == null)
            {
                response.StatusMessage = string.Format("Transaction initialization failed. Invalid organisation record. No record found for agent {0} [{1}]", employeeTempSummaryId, merchantCode);
                CyveNoLog.Log.Warn(response.StatusMessage);
                throw new Exception(response.StatusMessage);
            }
            
            // Must be set before ContinueRun, because the upload processing and payer registration
            // both pass this reference on.
            _taxAgentReferenceNumber = _employeeSummary.TaxAgentReferenceNumber;
            ContinueRun();
        }

        /// <summary>
        /// The summary is saved whatever the outcome. Only a successful run registers payers and
        /// processes returns. If that processing fails, the method returns without sending email;
        /// every other path ends in FinaliseService.
        /// </summary>
        private void ContinueRun()
        {
            var response = ProcessRun();

            if (!response.Status)
            {
                CyveNoLog.Log.Warn(response.StatusMessage ?? "");
            }

            // Saving here also stores the ResponseStatus and ResponseMessage values that
            // validation or upload processing set on the rows.
            _entityManager.UpdateEmployeeAnnualReturnsTempSummary(_employeeSummary);

            if (response.Status)
            {
                // Registration fills TaxPayerReferenceNumber on rows in _employeeSummary, and that
                // summary is then passed to the processing call below.
                var completeResponse = SavePayerRegistration();
                CyveNoLog.Log.Info(completeResponse);

                // ReturnsType 1 means annual processing. Any other value, such as 2, takes the
                // monthly path.
                var result = _employeeSummary.ReturnsType == 1
                    ? _entityManager.ProcessAnnualReturns(_employeeSummary)
                    : _entityManager.ProcessMonthlyReturns(_employeeSummary);

                if (!result.Status)
                {
                    CyveNoLog.Log.Info(result.StatusMessage);
                    return;
                }
            }

            FinaliseService(response);
        }


        /// <summary>
        /// Returns Status false on the first stage that fails. ReferenceNumber then carries the
        /// title FinaliseService uses for the exported sheet. Status is true only when validation
        /// and processing both pass.
        /// </summary>
        private CyveNoResponse ProcessRun()
        {
            var response = new CyveNoResponse();

            // A new list, but it holds the summary's own row objects, so flags set during
            // validation land on the saved rows.
            var annualReturns = _employeeSummary.EmployeeAnnualReturnsTemps.ToList();


            // Run validations
            var validateResponse = DoValidations(annualReturns);
            if (!validateResponse.Status)
            {
                response.StatusMessage = validateResponse.StatusMessage;
                _recordExportList = validateResponse.ResponseObject;

                response.ReferenceNumber = "List of Staffs with validation error";
                return response;
            }

            // Process Record
            var recordList = ProcessUserExcelUploads(annualReturns, _taxAgentReferenceNumber, _employeeSummary.Year);

            // A single failed row fails the whole run, and only the failed rows are exported.
            if (!recordList.All(x => x.ResponseStatus))
            {
                response.StatusMessage = "Record contains error";
                CyveNoLog.Log.WarnFormat("Record contains error for agent {taxAgentReferenceNumber}", _taxAgentReferenceNumber);
                _recordExportList = recordList.Where(x => !x.ResponseStatus).ToList();

                response.ReferenceNumber = "List of Staffs with processing error";
                return response;
            }

            response.Status = true;
            return response;
        }



        /// <summary>
        /// The payer cache must be filled first, because ProcessAnnualReturnsUpload checks payers
        /// through the IsPayerValid callback. If any row fails, the list is returned before tax is
        /// computed for any row.
        /// </summary>
        private List<EmployeeAnnualReturnsTemp> ProcessUserExcelUploads(List<EmployeeAnnualReturnsTemp> excelUploads,
            string selectedAgent, int year)
        {
            FetchAndManagePayerInformation(excelUploads);

            var list = new List<EmployeeAnnualReturnsTemp>();

            foreach (var upload in excelUploads)
            {
                // IsPayerValid returns null for a UTIN that was found neither locally nor
                // remotely.
                list.Add(_entityManager.ProcessAnnualReturnsUpload(upload, selectedAgent, year, IsPayerValid));
            }


            if (list.Any(x => !x.ResponseStatus))
            {
                return list;
            }


            foreach (var item in list)// This aggragates taxpayable if there is need for excel upload to support it.
            {
                // The tax request takes the row's income and months, with the upload year as the
                // fiscal period.
                var taxComputeResult = new TaxComputeRequest
                {
                    GrossIncome = Convert.ToDecimal(item.Income),
                    NoOfMonths = Convert.ToInt32(item.Months),
                    TaxFiscalPeriod = string.IsNullOrEmpty(year.ToString()) ? (DateTime.Now.Year + 1).ToString() : year.ToString()
                };

                // The async tax call is blocked on synchronously. If the result is null or
                // unsuccessful, the row keeps its existing TaxPayable and Reliefs.
                var taxesResult = _entityManager.ComputeTaxBasedFinacialAct2023Async(taxComputeResult).GetAwaiter().GetResult();
                if (taxesResult != null)
                {
                    if (taxesResult.Succeeded && taxesResult.Data != null)
                    {
                        // Rounded to two decimals. For example, 1234.567 becomes 1234.57, and
                        // 1234.565 becomes 1234.56 because decimal Math.Round rounds midpoints to
                        // even.
                        item.TaxPayable = Math.Round(Convert.ToDecimal(taxesResult.Data.FinalProRatedTaxPayable), 2);
                        // Reliefs is stored as text, so the rounded value is converted to a
                        // string.
                        item.Reliefs =
                                Math.Round(Convert.ToDecimal(taxesResult.Data.TotalReliefs), 2).To<string>();

                        
                    }
                }
            }
            return list;
        }


        /// <summary>
        /// Maps the rows to TaxInfoModel and posts them with the year to the "Tax/Returns"
        /// endpoint. The address comes from the merchant's TaxServiceAddress setting, and the
        /// service's returned list is passed back to the caller.
        /// </summary>
        public List<TaxInfoModel> PostToService(List<EmployeeAnnualReturnsTemp> taxList, int year)
        {
            var taxInfoModels = taxList.MapToTaxInfoModels();


            var taxBody = new TaxCompositeBody
            {
                Year = year,
                TaxInfoModels = taxInfoModels
            };

            var url = _entityManager.GetMerchantLocalSettingValue(MerchantLocalSettingEnum.TaxServiceAddress);

            var response = new MiHttpServiceWrapper(url)
                .PostToRemoteService<TaxCompositeBody, List<TaxInfoModel>>("Tax/Returns", taxBody);

            return response;
        }


        /// <summary>
        /// Checks StaffId duplicates first and Utin duplicates second, and stops at the first kind
        /// it finds. A file with both kinds therefore reports only the staff id duplicates. The
        /// returned rows are flagged in place.
        /// </summary>
        private CyveNoResponse<List<EmployeeAnnualReturnsTemp>> DoValidations(List<EmployeeAnnualReturnsTemp> annualReturns)
        {
            var response = new CyveNoResponse<List<EmployeeAnnualReturnsTemp>>();
            var employeeDuplicates = annualReturns.Duplicates(x => x.StaffId).ToList();
            if (employeeDuplicates.Any())
            {
                response.StatusMessage = "Uploaded returns contains duplicate";

                foreach (var empRecord in employeeDuplicates)
                {
                    empRecord.ResponseStatus = false;
                    empRecord.ResponseMessage = empRecord.StaffId + " Duplicate staff id";

                }

                response.ResponseObject = employeeDuplicates;
                return response;
            }


            employeeDuplicates = annualReturns.Duplicates(x => x.Utin).ToList();
            if (employeeDuplicates.Any())
            {
                response.StatusMessage = "Uploaded returns contains duplicate";

                foreach (var empRecord in employeeDuplicates)
                {
                    empRecord.ResponseStatus = false;
                    empRecord.ResponseMessage = empRecord.StaffId + " Duplicate Payer Utin";
                }

                response.ResponseObject = employeeDuplicates;
                return response;
            }


            response.Status = true;
            return response;
        }


        /// <summary>
        /// Builds the spreadsheet only when there are rows to export. Otherwise filePath stays null
        /// and the email goes out without an attachment.
        /// </summary>
        private void FinaliseService(CyveNoResponse response)
        {
            string filepPath = null;
            var excelManager = new ExcelClassManager(null);

            if (_recordExportList != null && _recordExportList.Any())
            {
                // Sorting by StaffId places duplicate staff ids next to each other in the sheet.
                var dt = _recordExportList.MapToAnnualReturnsTempDtos().OrderBy(x => x.StaffId).ToList().ToDataTable();
                var ignoreFields = new List<string> { "EmployeeTempId", "TaxAgentReferenceNumber" };

                // Monthly returns (type 2) have no use for the Months and Year columns.
                if (_employeeSummary.ReturnsType == 2)
                {
                    ignoreFields.Add("Months");
                    ignoreFields.Add("Year");
                }

                foreach (var item in ignoreFields)
                {
                    // DataColumnCollection.Remove throws for a column that is not present, so each
                    // column is checked first.
                    if (dt.Columns.Contains(item)) dt.Columns.Remove(item);
                }

                filepPath = excelManager.ImportDataTable(dt, @"Staff List", _employeeSummary.TaxAgent.TaxAgentName,
                    response.ReferenceNumber);
            }

            SendEmailNotification(response, filepPath);
        }


        /// <summary>
        /// The agent's email goes in To. The revenue office goes in To when the agent has no email,
        /// and in Cc otherwise. With no addresses at all, nothing is sent.
        /// </summary>
        private void SendEmailNotification(CyveNoResponse response, string filePath)
        {

            IList<NameValue> to = new List<NameValue>();
            if (!string.IsNullOrWhiteSpace(_employeeSummary.TaxAgent.Email))
            {
                to.Add(new NameValue(_employeeSummary.TaxAgent.TaxAgentName, _employeeSummary.TaxAgent.Email));
            }

            IList<NameValue> cc = new List<NameValue>();
            if (!string.IsNullOrWhiteSpace(_employeeSummary.TaxAgent.RevenueOffice.RevenueOfficeEmailAddress))
            {
                if (!to.Any())
                {
                    to.Add(new NameValue(_employeeSummary.TaxAgent.RevenueOffice.RevenueOfficeName, _employeeSummary.TaxAgent.RevenueOffice.RevenueOfficeEmailAddress));
                }
                else
                {
                    cc.Add(new NameValue(_employeeSummary.TaxAgent.RevenueOffice.RevenueOfficeName, _employeeSummary.TaxAgent.RevenueOffice.RevenueOfficeEmailAddress));
                }
            }

            if (!to.Any()) return;

            IList<NameValue> attachments = new List<NameValue>();
            if (!string.IsNullOrWhiteSpace(filePath))
            {
                // The attachment is named from the agent UTIN plus the file's extension. For a
                // path ending in .xlsx, the name is "<UTIN> - Processing Error.xlsx".
                attachments.Add(new NameValue(_employeeSummary.TaxAgent.TaxAgentUtin + " - Processing Error" + filePath.ToFileInfo().Extension.EnsureStartsWith('.'), filePath));
            }

            IEmailContent emailContent = new EmailContent()
            {
                Subject = response.Status ? @"Success! Upload Successful" : @"Sorry! Upload Not Successful",
                To = to,
                Cc = cc,
                Attachments = attachments
            };

            // The view model's wording and colour follow response.Status, and the line about an
            // attachment appears only on failure.
            var model = new ReturnsUploadViewModel()
            {
                CurrentYear = DateTime.Now.Year,
                PayerName = _employeeSummary.TaxAgent.TaxAgentName,
                PayerUtin = _employeeSummary.TaxAgent.TaxAgentUtin,
                StatusMessage = response.Status ? "Success! Your upload has been processed successfully" : "Sorry! Your upload is not successful",
                StatusClass = response.Status ? "5CB85C" : "FF9F00",
                LineMessage = response.Status ? "" : "Attached to this mail is the excel list of records with issues."
            };

            var mailer = new MailManagerService();
            mailer.SendEmployerAnnualReturnsNotification(_merchantCode, model, emailContent);
        }


        /// <summary>
        /// TaxPayerExist returns one result per UTIN, with Status true when the payer is known
        /// locally. Known payers are copied into the cache with their id, reference number and
        /// UTIN. The ReferenceNumbers of the rest are sent to the remote service in batches, and
        /// whatever it returns is appended to the cache.
        /// </summary>
        private void FetchAndManagePayerInformation(List<EmployeeAnnualReturnsTemp> employeeReturnsTemps)
        {
            // DoValidations has already rejected duplicate UTINs, so each UTIN appears once here.
            var utins = employeeReturnsTemps.Select(x => x.Utin).ToList();
            var result = _entityManager.TaxPayerExist(utins);

            // Fetch what exist already
            var successRecords = result.Where(x => x.Status);
            var failRecords = result.Where(x => !x.Status);


            _taxPayeResponseList.AddRange(successRecords.Select(x => new CyveNoResponse<TaxPayerDto>()
            {
                ReferenceNumber = x.ReferenceNumber,
                Status = x.Status,
                ResponseObject = new TaxPayerDto()
                {
                    TaxPayerId = x.ResponseObject.TaxPayerId,
                    TaxPayerReferenceNumber = x.ResponseObject.TaxPayerReferenceNumber,
                    PayerUtin = x.ResponseObject.PayerUtin
                }
            }));

            var taxPayerService = new CyveNoServiceManager();

            foreach (var failededRecords in failRecords.Batch(BatchSize))
            {
                _taxPayeResponseList.AddRange(taxPayerService.GetPayerRegistrationDataMultiple
                    (_merchantCode, failededRecords.Select(x => x.ReferenceNumber).ToList()));
            }
        }


        /// <summary>
        /// Requests one UTIN from the remote service and selects the entry whose ReferenceNumber
        /// equals it.
        /// </summary>
        public void FetchPayerFromServer(string utin)
        {
            new CyveNoServiceManager()
                    .GetPayerRegistrationDataMultiple(_merchantCode, new List<string> { utin })
                    .FirstOrDefault(x => x.ReferenceNumber == utin);
        }


        /// <summary>
        /// Picks the cached payers whose TaxPayerId is 0 and gives them the agent's revenue office.
        /// It saves them under the summary's creator and agent reference, then copies each new
        /// TaxPayerReferenceNumber onto the row with the matching UTIN.
        /// </summary>
        public CyveNoResponse SavePayerRegistration()
        {
            var response = new CyveNoResponse();
            // An empty cache yields Status false with a message, and registration is skipped.
            if (_taxPayeResponseList == null || !_taxPayeResponseList.Any())
            {
                response.StatusMessage = "No Registration data";
                return response;
            }

            var payerDetails = _taxPayeResponseList
                .Where(x => x.ReferenceNumber != null && x.ResponseObject != null && x.ResponseObject.TaxPayerId == 0)
                .Select(x => x.ResponseObject).ToList();

            if (!payerDetails.Any())
            {
                response.StatusMessage = "No new registration data available";
                return response;
            }
            // Update payer RevenueOfficeId before saving
            var taxAgentRevenueOfficeId = _employeeSummary.TaxAgent.RevenueOfficeId;
            foreach (var item in payerDetails)
            {
                item.RevenueOfficeId = taxAgentRevenueOfficeId;
            }


            var result = _entityManager.RegisterOrUpdateTaxPayersWithResponse(payerDetails, _employeeSummary.CreatedBy, _taxAgentReferenceNumber);
            
            if (result.Status) // Link the new records added.
            {
                foreach (var payer in result.ResponseObject)
                {
                    // UTINs are unique after DoValidations, so at most one row matches each payer.
                    var record = _employeeSummary.EmployeeAnnualReturnsTemps.FirstOrDefault(x => x.Utin == payer.PayerUtin);

                    if (record != null)
                    {
                        record.TaxPayerReferenceNumber = payer.TaxPayerReferenceNumber;
                    }
                }
            }

            response.StatusMessage = result.StatusMessage;
            response.Status = result.Status;
            response.ReferenceNumber = result.ReferenceNumber;
            return response;

        }
        /// <summary>
        /// Returns the cached payer for the first entry whose ReferenceNumber equals the UTIN, or
        /// null if there is none.
        /// </summary>
        public TaxPayerDto IsPayerValid(string utin)
        {
            return _taxPayeResponseList.FirstOrDefault(x => x.ReferenceNumber == utin)?.ResponseObject;
        }


        /// <summary>
        /// Disposes the EntityManager of the last merchant processed, then runs the base cleanup.
        /// </summary>
        protected override void DisposeManagedResources()
        {
            _entityManager?.Dispose();
            base.DisposeManagedResources();
        }

    }
}
