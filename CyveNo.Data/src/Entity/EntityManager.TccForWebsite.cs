/*
 * Reads approved certificate data for the website, plus payer assessment and high-net-worth data.
 * FetchTccDetailsForWebsite1 and FetchTccDetailsForWebsite both run the stored procedure
 * [dbo].[SelecteApprovedTccForWebSite] for one TCC number through DBUtility.SqlSelectDataSet on
 * Constants.Conn, outside _context. The first zips the rows of the first two result tables into a
 * flat list; the second builds one parent object with up to three child lists.
 * GetAssessmentDetailsForValidation2 loads a payer's current-period assessments through _context
 * and checks their count. GetAllHighNetworthPayerAsync hands back an unexecuted query. The methods
 * share no state beyond _context and _merchant.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;
using GalriNo;
using GalriNo.EntityFramework.Extensions;
using GalriNo.Json.Extensions;
using GalriNo.Utilities;
using CyveNo.Core;
using CyveNo.Core.Domain;
using CyveNo.Core.Logging;
using CyveNo.Core.Utilities;

namespace CyveNo.Data.Entity
{
    public partial class EntityManager : DisposableObject
    {
        /// <summary>
        /// Returns one flat DTO for each income row, paired with the payment row at the same
        /// position. StatusCode is "1" when rows are found and "-2" when none are; an exception
        /// leaves StatusCode unset and puts its message in StatusMessage.
        /// </summary>
        public ResponseData<List<ApprovedTccTaxPayerDetailsDto>> FetchTccDetailsForWebsite1(string tccNumber)
        {
            ArrayList paymentHistories = new ArrayList();

            ResponseData<List<ApprovedTccTaxPayerDetailsDto>> result = new ResponseData<List<ApprovedTccTaxPayerDetailsDto>>();
            ApprovedTccTaxPayerDetailsDto paymentConfirmationDetailsDto = new ApprovedTccTaxPayerDetailsDto();
            try
            {
                var merchant = this.GetMerchantLocalSettingValue(MerchantLocalSettingEnum.GALVEFENWebsite);

                SqlCommand cmd = new SqlCommand("[dbo].[SelecteApprovedTccForWebSite]")
                {
                    CommandType = CommandType.StoredProcedure
                };
                // @TccNo is the only parameter the procedure receives.
                cmd.Parameters.AddWithValue("@TccNo", Convert.ToString(tccNumber));

                var ds = DBUtility.SqlSelectDataSet(cmd, Constants.Conn);


                // A null data set, a data set with no tables and an empty first table all count as
                // nothing to upload, with StatusCode "-2".
                if (ds == null || ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
                {
                    result.StatusMessage = "No record to upload";
                    result.StatusCode = "-2";
                }
                else
                {
                    if (ds.Tables[0].Columns.Count > 0)
                    {
                        ds.Tables[0].AsEnumerable().Select(row => new ApprovedTccTaxPayerDetailsDto
                        {
                            BusinessName = row.Field<string>("BusinessName"),
                            TotalIncome = row.Field<decimal>("Income"),
                            TaxPaid = row.Field<decimal>("TaxPaid"),
                            TaxYear = row.Field<int>("TaxYear"),
                            TccProduceTaxYear = row.Field<int>("TccTaxYear"),
                            TccNo = row.Field<String>("TccNo"),
                            PayerName = row.Field<string>("CourtesyTitle") + " " + row.Field<string>("Lastname") + " " + row.Field<string>("Firstname") + " " + row.Field<string>("Othernames")



                        }).ToList();
                    }
                    // Deferred query over the first table, run when Zip is enumerated below.
                    // Field<decimal> and Field<int> throw on a DBNull value, which ends in the
                    // generic catch. Null name parts join as empty strings, so title "T", last
                    // name "L", first name "F" and no other names give "T L F ".
                    var inComeInTcc = from row in ds.Tables[0].AsEnumerable()
                                      select new
                                      {

                                          BusinessName = row.Field<string>("BusinessName"),
                                          TotalIncome = row.Field<decimal>("Income"),
                                          TaxPaid = row.Field<decimal>("TaxPaid"),
                                          TaxYear = row.Field<int>("TaxYear"),
                                          TccProduceTaxYear = row.Field<int>("TccTaxYear"),
                                          TccNo = row.Field<String>("TccNo"),
                                          PayerName = row.Field<string>("CourtesyTitle") + " " + row.Field<string>("Lastname") + " " + row.Field<string>("Firstname") + " " + row.Field<string>("Othernames")
                                      };
                    // The second table holds payments. If the procedure returns only one table,
                    // Tables[1] throws and the generic catch reports the message.
                    var paymentInfos = from row in ds.Tables[1].AsEnumerable()
                                  select new
                                  {
                                      PaymentReceipt = row.Field<string>("ReceiptNo"),
                                      PaymentDate = row.Field<DateTime>("PaymentDate"),
                                      AmountPaid = row.Field<decimal>("Amount"),



                                  };
                    // Zip pairs income and payment rows by position and stops at the shorter
                    // sequence. Three income rows with two payment rows give two DTOs, and the
                    // third income row is dropped. TaxYear is already an int, so Convert.ToInt32
                    // returns it unchanged.
                    var finalTCCList = (inComeInTcc.Zip(paymentInfos, (inCome, repInfo) => new ApprovedTccTaxPayerDetailsDto
                    {
                        BusinessName = inCome.BusinessName,
                        TotalIncome = inCome.TotalIncome,
                        TaxPaid = inCome.TaxPaid,
                        TaxYear = Convert.ToInt32(inCome.TaxYear),
                        TccProduceTaxYear = inCome.TccProduceTaxYear,
                        TccNo = inCome.TccNo,
                        PayerName = inCome.PayerName,
                        PaymentReceipt = repInfo.PaymentReceipt,
                        PaymentDate = repInfo.PaymentDate,
                        AmountPaid = repInfo.AmountPaid

                    }).ToList());

                    // ToList never returns null, so this branch is taken when either table has no
                    // rows, for example a certificate with income rows but no payments.
                    if (finalTCCList == null || !finalTCCList.Any())
                    {
                        result.StatusMessage = "No record found";
                        result.StatusCode = "-2";
                        result.RecordResponseObject = null;
                    }
                    else
                    {
                        result.StatusMessage = "Record found";
                        result.StatusCode = "1";
                        result.RecordResponseObject = finalTCCList;
                    }


                }

            }
            catch (System.Data.Entity.Validation.DbEntityValidationException ex)
            {
                var friendlyErrorMessages = ex.Humanize();
                result.StatusMessage = friendlyErrorMessages.ToJsonString(true, true);
                CyveNoLog.Log.Error(friendlyErrorMessages.ToJsonString(true, true));
                CyveNoLog.Log.ErrorException("DbEntityValidationException Exception", ex);
            }
            catch (Exception e)
            {
                result.StatusMessage = e.Message;
                CyveNoLog.LogException(e);
            }

            return result;

        }

        /// <summary>
        /// Returns one PushParentPaymentInfoDl holding income, payment and business income children
        /// from the first three result tables. StatusCode is "00" when the first table has rows and
        /// "-1" otherwise. These differ from the "1" and "-2" codes of FetchTccDetailsForWebsite1,
        /// so callers must check the codes of the variant they call.
        /// </summary>
        public ResponseData<PushParentPaymentInfoDl> FetchTccDetailsForWebsite(string tccNumber)
        {
            PushParentPaymentInfoDl taxInfoDlScan = new PushParentPaymentInfoDl();
            ResponseData<PushParentPaymentInfoDl> result = new ResponseData<PushParentPaymentInfoDl>();
            try
            {
                SqlCommand cmd = new SqlCommand("[dbo].[SelecteApprovedTccForWebSite]")
                {
                    CommandType = CommandType.StoredProcedure
                };
                cmd.Parameters.AddWithValue("@TccNo", Convert.ToString(tccNumber));

                var ds = DBUtility.SqlSelectDataSet(cmd, Constants.Conn);


                // Rows in the first table decide between found and not found; the second and third
                // tables are optional. With no table at all, Tables[0] throws before Tables.Count
                // is checked, and the generic catch reports the message.
                if (ds != null && ds.Tables[0].Rows.Count > 0)
                {
                    if (ds.Tables.Count > 0)
                    {
                    foreach (DataRow item in ds.Tables[0].Rows)
                    {
                        PushChildIncomeInfoDl childIncomeInfoDl = new PushChildIncomeInfoDl();

                        // Each column is copied only when it is not DBNull, so a null value leaves
                        // the child property at its default instead of throwing. A column missing
                        // from the result set still throws.
                        if (!Convert.IsDBNull(item["Income"]))
                        {
                            childIncomeInfoDl.TotalIncome = Convert.ToDecimal(item["Income"]);
                        }
                        if (!Convert.IsDBNull(item["TaxPaid"]))
                        {
                            childIncomeInfoDl.TaxPaid = Convert.ToDecimal(item["TaxPaid"]);
                        }
                        if (!Convert.IsDBNull(item["TaxYear"]))
                        {

                            childIncomeInfoDl.TaxYear = Convert.ToInt32(item["TaxYear"]);
                        }
                        if (!Convert.IsDBNull(item["TccTaxYear"]))
                        {
                            childIncomeInfoDl.TccProduceTaxYear = Convert.ToInt32(item["TccTaxYear"]);
                        }
                        if (!Convert.IsDBNull(item["TccNo"]))
                        {
                            childIncomeInfoDl.TccNo = Convert.ToString(item["TccNo"]);
                        }
                        if (!Convert.IsDBNull(item["PayerAddress"]))
                        {
                            childIncomeInfoDl.PayerAddress = Convert.ToString(item["PayerAddress"]);
                        }
                        if (!Convert.IsDBNull(item["Utin"]))
                        {
                            childIncomeInfoDl.Utin = Convert.ToString(item["Utin"]);
                        }
                        // The name is built only when Lastname is present. The other parts go
                        // through Convert.ToString, which turns DBNull into an empty string.
                        // Example: no title, last name "L", first name "F" and no other names give
                        // " L F ".
                        if (!Convert.IsDBNull(item["Lastname"]))
                        {
                            childIncomeInfoDl.PayerName = Convert.ToString(item["CourtesyTitle"]) + " " + Convert.ToString(item["Lastname"]) + " " + Convert.ToString(item["Firstname"]) + " " + Convert.ToString(item["Othernames"]);
                        }

                        taxInfoDlScan.PushChildIncomeInfoDl.Add(childIncomeInfoDl);
                    }
                    }
                    // Payment rows take PayerName as its own column, as it stands, instead of
                    // composing it from name parts.
                    if (ds.Tables.Count > 1)
                    {
                    foreach (DataRow item in ds.Tables[1].Rows)
                    {
                        PushChildPaymentInfoDl childPaymentInfoDl = new PushChildPaymentInfoDl();

                        if (!Convert.IsDBNull(item["ReceiptNo"]))
                        {
                            childPaymentInfoDl.PaymentReceipt = Convert.ToString(item["ReceiptNo"]);
                        }
                        if (!Convert.IsDBNull(item["PaymentDate"]))
                        {
                            childPaymentInfoDl.PaymentDate = Convert.ToDateTime(item["PaymentDate"]);
                        }
                        if (!Convert.IsDBNull(item["Amount"]))
                        {

                            childPaymentInfoDl.AmountPaid = Convert.ToDecimal(item["Amount"]);
                        }
                        if (!Convert.IsDBNull(item["PayerName"]))
                        {
                            childPaymentInfoDl.PayerName = Convert.ToString(item["PayerName"]);
                        }


                        taxInfoDlScan.PushChildPaymentInfoDl.Add(childPaymentInfoDl);
                    }
                    }
                    // The third table holds business income; its ComputedTaxPayable column goes
                    // into TaxPayable.
                    if (ds.Tables.Count > 2)
                    {
                    foreach (DataRow item in ds.Tables[2].Rows)
                    {
                        PushChildBusinessIncomeInfo childBusinessIncomeInfo = new  PushChildBusinessIncomeInfo();

                        if (!Convert.IsDBNull(item["BusinessName"]))
                        {
                            childBusinessIncomeInfo.BusinessName = Convert.ToString(item["BusinessName"]);
                        }
                        if (!Convert.IsDBNull(item["NetProfit"]))
                        {
                            childBusinessIncomeInfo.NetProfit = Convert.ToDecimal(item["NetProfit"]);
                        }
                        if (!Convert.IsDBNull(item["ComputedTaxPayable"]))
                        {

                            childBusinessIncomeInfo.TaxPayable = Convert.ToDecimal(item["ComputedTaxPayable"]);
                        }
                        if (!Convert.IsDBNull(item["AssessmentYear"]))
                        {
                            childBusinessIncomeInfo.AssessmentYear = Convert.ToInt32(item["AssessmentYear"]);
                        }

        

                        taxInfoDlScan.PushChildBusinessIncomeInfo.Add(childBusinessIncomeInfo);
                    }
                    }



                        // This is reached even when the second and third tables are absent, in
                        // which case no payment or business children are added.
                        result.StatusMessage = "Record found";
                        result.StatusCode = "00";
                        result.RecordResponseObject = taxInfoDlScan;

                      


                }
                else
                {
                    result.StatusMessage = "No record found";
                    result.StatusCode = "-1";
                    result.RecordResponseObject = null;
                }

            }
            catch (System.Data.Entity.Validation.DbEntityValidationException ex)
            {
                var friendlyErrorMessages = ex.Humanize();
                result.StatusMessage = friendlyErrorMessages.ToJsonString(true, true);
                CyveNoLog.Log.Error(friendlyErrorMessages.ToJsonString(true, true));
                CyveNoLog.Log.ErrorException("DbEntityValidationException Exception", ex);
            }
            catch (Exception e)
            {
                result.StatusMessage = e.Message;
                CyveNoLog.LogException(e);
            }

            return result;

        }
        /// <summary>
        /// Looks up this merchant's valid, undeleted assessments of the payer for the current TCC
        /// periods and rejects zero, or more than three. On success it returns Status true with a
        /// MasterAssessmentDisplayItem. transType only chooses the role type used to filter the
        /// assessment years.
        /// </summary>
        public CyveNoResponse<MasterAssessmentDisplayItem> GetAssessmentDetailsForValidation2(string payerReferenceNumber, AssessmentValidationTranStatus transType)
        {
            var result = new CyveNoResponse<MasterAssessmentDisplayItem>();




            var listYears = _context.GetCurrentTccAssessmentYearList();

            // Assessments are kept only when AssessmentYear equals one of these period names.
            var periods = listYears.Select(x => x.Name).ToList();
            // Years ordered by Name get indexes counting from 1. Example: names 2019, 2020 and
            // 2021 map to enum values 1, 2 and 3, whatever their order in listYears.
            var zipYear = listYears.OrderBy(x => x.Name).Select((x, i) => new NameValue<AssessYearIndexEnum, int>()
            {
                Value = (AssessYearIndexEnum)(i + 1),
                Name = x.Name

            }).ToList();

            var iQueryable = _context.Assessments
                .Include(x => x.AssessmentDetails)
                .Where(x => x.MerchantId == _merchant.MerchantId && x.TaxPayerReferenceNumber == payerReferenceNumber && x.IsValid && !x.IsDeleted && periods.Contains(x.AssessmentYear));
            // The newest assessment year comes first.
            var assessmentList = iQueryable.OrderByDescending(x => x.AssessmentYear).ToList();

            //Validate the list of Periods retrieved to be sure it is valid
            if (!assessmentList.Any())
            {
                result.StatusMessage = "Unknown Assessment Information";
                return result;
            }

            // At most three assessments are accepted; a fourth returns without setting Status to
            // true.
            if (assessmentList.Count() > 3)
            {
                result.StatusMessage = "Inconsistent Assessments Count";
                return result;
            }

            // NewReturnFiling maps to LateFiling, and every other transType maps to
            // DormantLateFiling.
            var asstype = transType == AssessmentValidationTranStatus.NewReturnFiling
                ? AssessmentUserRoleTypeEnum.LateFiling
                : AssessmentUserRoleTypeEnum.DormantLateFiling;

            // The role-type predicate from TransactionQuery.AssessmentFilterByRoleType runs in
            // memory over the already loaded list.
            var assessmentYearInfos = assessmentList.Where(TransactionQuery.AssessmentFilterByRoleType(asstype))
                .Select(x => new AssessmentYearInfo()
                {
                    Year = x.AssessmentYear,
                    AssessmentId = x.AssessmentId
                }).ToList();




            var assessmentDisplayItem = new MasterAssessmentDisplayItem()
            {
            };
            result.ResponseObject = assessmentDisplayItem;
            result.Status = true;
            // The whole response is written to the info log; the early returns above skip this
            // log.
            CyveNoLog.Log.Info(result);
            return result;
        }

        /// <summary>
        /// Returns a query that is not run here but when the caller enumerates it, so filters or
        /// paging the caller adds become part of the same SQL. includeAll true returns every entry;
        /// false returns only entries with IsValid set.
        /// </summary>
        public IQueryable<HighNetWorthEnumerationDto> GetAllHighNetworthPayerAsync(bool includeAll)
        {
            if (includeAll)
            {
                   // Name parts are joined as last name, first name and other names, each
                   // separated by a single space.
                   return _context.HighNetWorthEnumerations.Include(x => x.TaxPayer).Select(x => new HighNetWorthEnumerationDto()
                    {
                        HighNetWorthId = x.HighNetWorthId,
                        TaxPayerReferenceNumber = x.TaxPayerReferenceNumber,
                        TaxPayerName = x.TaxPayer.LastName + " " + x.TaxPayer.FirstName + " " + x.TaxPayer.Othernames,
                        TaxPayerUtin = x.TaxPayer.PayerUtin,
                        MinimumIncome = x.MinimumIncome,
                        IsValid = x.IsValid,
                        DateCreated = x.DateCreated,
                        CreateBy = x.CreateBy,
                        ProposedMinimumIncome = x.ProposedMinimumIncome,
                        UnFlaggedRequest = x.UnFlaggedRequest,
                        UnFlaggedRequestBy = x.UnFlaggedRequestBy,
                        UnFlaggedRequestDate = x.UnFlaggedRequestDate,
                        UnFlaggedRequestApprovedBy = x.UnFlaggedRequestApprovedBy,
                        UnFlaggedRequestApprovedDate = x.UnFlaggedRequestApprovedDate,
                        IsUnFlaggedApproved = x.IsUnFlaggedApproved
                       
                    });
            }
            // Same projection as above, with the IsValid filter applied before it.
            return _context.HighNetWorthEnumerations.Include(x => x.TaxPayer).Where(x => x.IsValid).Select(x => new HighNetWorthEnumerationDto()
            {
                HighNetWorthId = x.HighNetWorthId,
                TaxPayerReferenceNumber = x.TaxPayerReferenceNumber,
                TaxPayerName = x.TaxPayer.LastName + " " + x.TaxPayer.FirstName + " " + x.TaxPayer.Othernames,
                TaxPayerUtin = x.TaxPayer.PayerUtin,
                MinimumIncome = x.MinimumIncome,
                IsValid = x.IsValid,
                DateCreated = x.DateCreated,
                CreateBy = x.CreateBy,
                ProposedMinimumIncome = x.ProposedMinimumIncome,
                UnFlaggedRequest = x.UnFlaggedRequest,
                UnFlaggedRequestBy = x.UnFlaggedRequestBy,
                UnFlaggedRequestDate = x.UnFlaggedRequestDate,
                UnFlaggedRequestApprovedBy = x.UnFlaggedRequestApprovedBy,
                UnFlaggedRequestApprovedDate = x.UnFlaggedRequestApprovedDate,
                IsUnFlaggedApproved = x.IsUnFlaggedApproved

            });
        }

    }
}
