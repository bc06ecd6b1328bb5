using GalriNo;
using GalriNo.EntityFramework;
using GalriNo.EntityFramework.Extensions;
using GalriNo.Extensions;
using GalriNo.Json.Extensions;
using GalriNo.Utilities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity.Validation;
using System.Linq;
using CyveNo.Core;
using CyveNo.Core.Domain;
using CyveNo.Core.Domain.Dto;
using CyveNo.Core.Domain.ViewModel;
using CyveNo.Core.Logging;

namespace CyveNo.Data.Entity
{
    /// <summary>
    /// Cyveno database context
    /// </summary>
    public partial class EntityManager : DisposableObject
    {
        /// <summary>
        /// Confirms if tax payer exist
        /// </summary>
        /// <param name="taxPayerReferenceNumber"></param>
        /// <returns><see cref="bool"/></returns>
        public bool TaxPayerExistOnly(string taxPayerReferenceNumber)
        {
            if (taxPayerReferenceNumber.IsNullOrWhiteSpace())
                return false;
            return _context.TaxPayers.Any(x => x.MerchantId == _merchant.MerchantId && x.TaxPayerReferenceNumber == taxPayerReferenceNumber);
        }

        /// <summary>
        /// Confirms if tax payer exist
        /// </summary>
        /// <param name="taxPayerReferenceNumber"></param>
        /// <returns><see cref="bool"/></returns>
        public TaxPayer TaxPayerExistOnlys(string taxPayerReferenceNumber)
        {
            if (taxPayerReferenceNumber.IsNullOrWhiteSpace())
                return null;
            return _context.TaxPayers.Where(x => x.MerchantId == _merchant.MerchantId && x.TaxPayerReferenceNumber == taxPayerReferenceNumber).FirstOrDefault();
        }

        /// <summary>
        /// Register or update tax payer
        /// </summary>
        /// <param name="payers"></param>
        /// <param name="createdBy"></param>
        /// <returns></returns>
        public CyveNoResponse RegisterOrUpdateTaxPayers(List<TaxPayerDto> payers, string createdBy = null)
        {
            var response = new CyveNoResponse();
            try
            {
                _context.RegiserOrUpdateTaxPayer(_merchant, payers, createdBy);
                _context.SaveChanges();
                response.Status = true;
                response.StatusMessage = "Transaction Successful!!!";
            }
            catch (DbEntityValidationException ex1)
            {
                var res = ex1.Humanize();
                response.StatusMessage = res.ToJsonString(true, true);
                CyveNoLog.Log.Error(res.ToJsonString(true, true));
                CyveNoLog.Log.ErrorException("DbEntityValidationException Exception", ex1);
            }
            catch (Exception ex)
            {
                response.StatusMessage = ex.Message;
                CyveNoLog.LogException(ex);
            }
            return response;
        }

        /// <summary>
        /// Register or update tax payer
        /// </summary>
        /// <param name="payers"></param>
        /// <param name="createdBy"></param>
        /// <returns></returns>
        public CyveNoResponse<List<TaxPayer>> RegisterOrUpdateTaxPayersWithResponse(List<TaxPayerDto> payers, string createdBy = null, string taxAgentReferenceNumber = null)
        {
            var response = new CyveNoResponse<List<TaxPayer>>();
            try
            {
                var result = _context.RegiserOrUpdateTaxPayer(_merchant, payers, createdBy, taxAgentReferenceNumber);
                _context.SaveChanges();
                response.Status = true;
                response.StatusMessage = "Transaction Successful!!!";
                response.ResponseObject = result;
            }
            catch (DbEntityValidationException ex1)
            {
                var res = ex1.Humanize();
                response.StatusMessage = res.ToJsonString(true, true);
                CyveNoLog.Log.Error(res.ToJsonString(true, true));
                CyveNoLog.Log.ErrorException("DbEntityValidationException Exception", ex1);
            }
            catch (Exception ex)
            {
                response.StatusMessage = ex.Message;
                CyveNoLog.LogException(ex);
            }
            return response;
        }

        /// <summary>
        /// Register or update tax agents
        /// </summary>
        /// <param name="agents"></param>
        /// <param name="createdBy"></param>
        /// <returns></returns>
        public CyveNoResponse RegisterOrUpdateTaxAgents(List<RegistrationPullResponseAgent> agents, string createdBy = null)
        {
            var response = new CyveNoResponse();
            try
            {
                _context.RegiserOrUpdateTaxAgent(_merchant, agents, createdBy);
                _context.SaveChanges();
                response.Status = true;
                response.StatusMessage = "Transaction Successful!!!";
            }
            catch (DbEntityValidationException ex1)
            {
                var res = ex1.Humanize();
                response.StatusMessage = res.ToJsonString(true, true);
                CyveNoLog.Log.Error(res.ToJsonString(true, true));
                CyveNoLog.Log.ErrorException("DbEntityValidationException Exception", ex1);
            }
            catch (Exception ex)
            {
                response.StatusMessage = ex.Message;
                CyveNoLog.LogException(ex);
            }
            return response;
        }

        /// <summary>
        /// Register or update tax agents
        /// </summary>
        /// <param name="agents"></param>
        /// <param name="createdBy"></param>
        /// <returns></returns>
        public CyveNoResponse RegisterOrUpdateTaxAgents(List<TaxAgentDto> agents, string createdBy = null)
        {
            var response = new CyveNoResponse();
            try
            {
                _context.RegiserOrUpdateTaxAgent(_merchant, agents, createdBy);

                _context.SaveChanges();
                response.Status = true;
                response.StatusMessage = "Transaction Successful!!!";
            }
            catch (DbEntityValidationException ex1)
            {
                var res = ex1.Humanize();
                response.StatusMessage = res.ToJsonString(true, true);
                CyveNoLog.Log.Error(res.ToJsonString(true, true));
                CyveNoLog.Log.ErrorException("DbEntityValidationException Exception", ex1);
            }
            catch (Exception ex)
            {
                response.StatusMessage = ex.Message;
                CyveNoLog.LogException(ex);
            }
            return response;
        }

        /// <summary>
        /// Tax agents exit
        /// </summary>
        /// <param name="agentUtins"></param>
        /// <returns></returns>
        public List<CyveNoResponse<TaxAgentBasicInfoDto>> TaxAgentExist(List<string> agentUtins)
        {
            var payerGroup = new List<CyveNoResponse<TaxAgentBasicInfoDto>>();

            var query = _context.TaxAgents
                .Where(x => x.TaxAgentUtin != null && agentUtins.Contains(x.TaxAgentUtin) || x.TaxAgentReferenceNumber != null && agentUtins.Contains(x.TaxAgentReferenceNumber))
                .MapToTaxAgentBasicInfoDto();

            var lookup = query.ToList();

            foreach (var payerUtin in agentUtins)
            {
                var data = lookup.FirstOrDefault(x => x.TaxAgentUtin == payerUtin || x.TaxAgentReferenceNumber == payerUtin);

                payerGroup.Add(new CyveNoResponse<TaxAgentBasicInfoDto>
                {
                    Status = (data != null),
                    ResponseObject = data
                });
            }
            return payerGroup;
        }

        /// <summary>
        /// Tax agents self service exit
        /// </summary>
        /// <param name="agentUtins"></param>
        /// <returns></returns>
        public CyveNoResponse TaxAgentSelfServiceExist(string agentUtins)
        {
            var res = new CyveNoResponse();
            var payerGroup = _context.TaxAgents
                .Where(x => x.TaxAgentUtin != null && x.TaxAgentUtin == agentUtins || x.TaxAgentReferenceNumber != null && x.TaxAgentReferenceNumber == agentUtins)
                .MapToTaxAgentBasicInfoDto()
                .ToList();
            if (payerGroup == null || payerGroup.Count == 0)
            {
                res.Status = false;
                res.StatusMessage = "No found";
                return res;
            }
            else
            {
                res.Status = true;
                res.StatusMessage = "Record found";
                return res;
            }
        }

        //Get payment normalisation collection for payer/agent
        public IQueryable<PaymentNormDto> GetCollectionPaymentNormalisation(bool isIndividual, string referenceNumber)
        {
            if (referenceNumber.IsNullOrWhiteSpace())
                return Enumerable.Empty<PaymentNormDto>().AsQueryable();
            return isIndividual
                ? _context.PaymentNormalisations.Where(x => x.MerchantId == _merchant.MerchantId && x.TaxPayerReferenceNumber == referenceNumber).MapToPaymentNormDto()
                : _context.PaymentNormalisations.Where(x => x.MerchantId == _merchant.MerchantId && x.TaxAgentReferenceNumber == referenceNumber).MapToPaymentNormDto();
        }

        public CyveNoResponse PostTaxCertificatesReversal(TccReversalApprovalDetails tcc, ServiceUserInfo userInfo)
        {
            var result = new CyveNoResponse();
            System.Data.Entity.DbContextTransaction transaction = null;
            try
            {
                transaction = _context.Database.BeginTransaction();
                var output = _context.TaxCertificates.SingleOrDefault(x => x.MerchantId == _merchant.MerchantId && x.TccNo == tcc.TccNo && x.TaxPayerReferenceNumber == tcc.TaxPayerReferenceNumber && x.IsApproved == true && !x.IsDeleted);
                if (output == null)
                {
                    result.StatusMessage = "Unknown TCC information. Kindly try again.";
                    return result;
                }
                TccReversal tccReversal;
                if (tcc.AppUserRoleEnum.IsIn(AppUserRoleEnum.FAO))
                {
                    var itemRefNo = $"{output.TccNo}/{output.TaxYear}/{RandomHelper.GenerateNumber(5)}";
                    var approvalcount = GetMerchantLocalSettingValue<int>(MerchantLocalSettingEnum.IgrRequestConfiguredApproval);
                    if (approvalcount == 0)
                        approvalcount = 1;
                    tccReversal = new TccReversal
                    {
                        MerchantId = _merchant.MerchantId,
                        TccNo = tcc.TccNo,
                        TaxPayerReferenceNumber = tcc.TaxPayerReferenceNumber,
                        CreatedBy = tcc.ApprovedBy,
                        CreatedDate = DateTime.Now,
                        MaxApprovalCount = approvalcount,
                        ApprovalCount = 0,
                        ItemRefNo = itemRefNo
                    };
                    _context.TccReversals.Add(tccReversal);
                }
                else
                {
                    tccReversal = _context.TccReversals.SingleOrDefault(x => x.TccNo == tcc.TccNo && x.TaxPayerReferenceNumber == tcc.TaxPayerReferenceNumber && !x.IsDeleted);
                }

                if (tccReversal == null)
                {
                    result.StatusMessage = "Unknown request information";
                    return result;
                }

                //Check for the application id
                var applicationData = output.TccApplications.Single();
                //Perform approval or decliene
                var approval = new TccApprovalDetail
                {
                    MerchantId = _merchant.MerchantId,
                    ApprovalStatus = tcc.ApprovalStatus.Value,
                    ApprovedDate = DateTime.Now,
                    ApprovedBy = userInfo.Fullname + "<" + userInfo.Username + ">",
                    Comments = tcc.ApprovalComments,
                    UserId = userInfo.UserId,
                    TccApplicationId = applicationData.TccApplicationId,
                    ApprovalType = 2,
                    ItemRefNo = tccReversal.ItemRefNo
                };

                if (!tcc.AppUserRoleEnum.IsIn(AppUserRoleEnum.FAO))
                {
                    tccReversal.ApprovalCount += 1;
                }

                //Validate the reversal request
                if (tcc.AppUserRoleEnum.IsIn(AppUserRoleEnum.Supervisor) && tcc.ApprovalStatus == false)
                {
                    tccReversal.IsDeleted = true;
                }
                else if (tcc.AppUserRoleEnum.IsIn(AppUserRoleEnum.Supervisor) && tccReversal.MaxApprovalCount == tccReversal.ApprovalCount)
                {
                    tccReversal.IsValidated = true;
                }
                if (tcc.AppUserRoleEnum.IsIn(AppUserRoleEnum.CBN))
                {
                    if (tccReversal.IsValidated.GetValueOrDefault() && !tccReversal.IsApproved.HasValue)
                    {
                        tccReversal.IsApproved = tcc.ApprovalStatus.Value;
                        if (tcc.ApprovalStatus.GetValueOrDefault())
                        {
                            output.IsDeleted = true;
                            applicationData.IsValid = false;
                            var lastYear = _context.Assessments.Where(x => !x.IsDeleted && x.MerchantId == _merchant.MerchantId && x.TaxPayerReferenceNumber == tcc.TaxPayerReferenceNumber && x.IsValid == true && x.IsValidated == true && x.IsApproved == true && x.IsFresh == false).OrderByDescending(x => x.AssessmentYear).Take(3).ToList();
                            var performedBy = userInfo.Fullname + "<" + userInfo.Username + ">";
                            _context.ProcessAssessmentPaymentMappingForReversal(_merchant.MerchantId, tcc.TaxPayerReferenceNumber, performedBy);
                            foreach (var assessment in lastYear)
                            {
                                {
                                    // Reverse record
                                    var ledger = new GeneralLedger();
                                    assessment.IsDeleted = true;
                                    assessment.IsValid = false;
                                    assessment.DeletedBy = performedBy;
                                    assessment.DeletedDate = DateTime.Now;

                                    var lastGLTransaction = _context.GetLastGeneralLedgerTransaction(_merchant.MerchantId, tcc.TaxPayerReferenceNumber);
                                    if (lastGLTransaction != null)
                                    {
                                        ledger = new GeneralLedger
                                        {
                                            Credit = assessment.TaxPayable,
                                            Balance = lastGLTransaction.Balance.ToDecimalOrDefault() + assessment.TaxPayable.ToDecimalOrDefault(),
                                            Debit = default(decimal?),
                                            TaxPayerReferenceNumber = assessment.TaxPayerReferenceNumber,
                                            ReferenceNo = assessment.AssessmentNo,
                                            Narration = $"{assessment.AssessmentYear} Assessment Reversal",
                                            LedgerTransTypeId = 3,
                                            Remarks = "Tcc Assessment Reversal",
                                            CreatedBy = userInfo.Fullname + "<" + userInfo.Username + ">",
                                            MerchantId = assessment.MerchantId,
                                            CreatedDate = DateTime.Now
                                        };
                                        _context.GeneralLedgers.Add(ledger);
                                        _context.SaveChanges();
                                        CyveNoLog.Log.Info($"Record was reversed due to Tcc reversal request sequel to approval - {ledger}");
                                    }

                                    var annualReturn = _context.EmployeeAnnualReturns.Where(x => x.TaxPayerReferenceNumber == tcc.TaxPayerReferenceNumber && x.IsDeleted == false && x.Year == assessment.AssessmentYear).FirstOrDefault();
                                    var employeeReturnsId = annualReturn?.EmployeeReturnsId;
                                    if (employeeReturnsId != null)
                                    {
                                        var amountCalc = _context.EmployeeAnnualReturnsItems.Where(x => x.EmployeeReturnsId == employeeReturnsId).ToList();
                                        _context.EmployeeAnnualReturnsItems.RemoveRange(amountCalc);
                                        var employeeReturn = _context.EmployeeAnnualReturns.SingleOrDefault(x => x.EmployeeReturnsId == employeeReturnsId);
                                        if (employeeReturn != null)
                                        {
                                            _context.EmployeeAnnualReturns.Remove(employeeReturn);
                                        }
                                        _context.SaveChanges();
                                        CyveNoLog.Log.Info($"Record was reversed due to Tcc reversal request sequel to approval - {annualReturn}");
                                    }
                                }
                            }
                        }
                        if (tcc.ApprovalStatus == false)
                        {
                            tccReversal.IsDeleted = true;
                        }
                    }
                    else
                    {
                        result.StatusMessage = "This request cannot be treated. Kindly refresh the page and try again.";
                        return result;
                    }
                }

                tccReversal.TccApprovalDetails.Add(approval);
                _context.SaveChanges();
                transaction.Commit();

                result.Status = true;
                result.StatusMessage = "Transaction Successful";
            }
            catch (DbEntityValidationException ex)
            {
                var res = ex.Humanize();
                result.StatusMessage = res.ToJsonString(true, true);
                CyveNoLog.Log.Error(res.ToJsonString(true, true));
                CyveNoLog.Log.ErrorException("DbEntityValidationException Exception", ex);
            }
            catch (Exception ex)
            {
                result.StatusMessage = ex.Message;
                CyveNoLog.LogException(ex);
            }
            finally
            {
                transaction?.Dispose();
            }
            return result;
        }
    }
}
