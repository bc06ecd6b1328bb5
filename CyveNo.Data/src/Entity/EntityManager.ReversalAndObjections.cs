using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Validation;
using System.Linq;
using GalriNo;
using GalriNo.EntityFramework.Extensions;
using GalriNo.Extensions;
using GalriNo.Json.Extensions;
using GalriNo.Utilities;
using CyveNo.Core.Domain;
using CyveNo.Core.Domain.Dto;
using CyveNo.Core.Domain.ViewModel;
using CyveNo.Core.Logging;
using Extensions = GalriNo.EntityFramework.Extensions;
using ApprovalTypeEnum = CyveNo.Core.Domain.TccApprovalTypeEnum;

namespace CyveNo.Data.Entity
{
    public partial class EntityManager:DisposableObject
    
    {
        public CyveNoResponse PostTaxCertificatesReversalV2(TccReversalApprovalDetails tcc, ServiceUserInfo userInfo)
        {
            var response = new CyveNoResponse();
            try
            {
                var tccInfo = _context.TaxCertificates.SingleOrDefault(x => x.MerchantId == _merchant.MerchantId &&
                                                                            x.TccNo == tcc.TccNo &&
                                                                            x.TaxPayerReferenceNumber == tcc.TaxPayerReferenceNumber &&
                                                                            x.IsApproved == true &&
                                                                            !x.IsDeleted);
                if (tccInfo == null)
                {
                    response.StatusMessage = "Unknown TCC information. Kindly try again.";
                    return response;
                }


                TccReversal reversalInfo;
                if (tcc.AppUserRoleEnum.IsIn(AppUserRoleEnum.PreApprover))
                {
                    var refNumber = $"{tccInfo.TccNo}/{tccInfo.TaxYear}/{RandomHelper.GenerateNumber(5)}";
                    var maxApprovalLevel = GetMerchantLocalSettingValue<int>(MerchantLocalSettingEnum.MaximumNumberOfPostingOfficer);
                    if (maxApprovalLevel == 0)
                    {
                        maxApprovalLevel = 1;
                    }


                    reversalInfo = new TccReversal
                    {
                        MerchantId = _merchant.MerchantId,
                        TccNo = tcc.TccNo,
                        TaxPayerReferenceNumber = tcc.TaxPayerReferenceNumber,
                        CreatedBy = tcc.ApprovedBy,
                        CreatedDate = DateTime.Now,
                        MaxApprovalCount = maxApprovalLevel,
                        ApprovalCount = 0,
                        ItemRefNo = refNumber
                    };

                    _context.TccReversals.Add(reversalInfo);

                }
                else
                {
                    reversalInfo = _context.TccReversals
                        .SingleOrDefault(x => x.MerchantId == _merchant.MerchantId &&
                            x.TccNo == tcc.TccNo && x.TaxPayerReferenceNumber == tcc.TaxPayerReferenceNumber && !x.IsDeleted);
                }

                if (reversalInfo == null)
                {
                    response.StatusMessage = "Unknown request information";
                    return response;
                }

                var applicationInfo = tccInfo.TccApplications.Single();
                var newApprovalDetails = new TccApprovalDetail
                {
                    MerchantId = _merchant.MerchantId,
                    ApprovalStatus = tcc.ApprovalStatus.Value,
                    ApprovedDate = DateTime.Now,
                    ApprovedBy = userInfo.Fullname + "<" + userInfo.Username + ">",
                    Comments = tcc.ApprovalComments,
                    UserId = userInfo.UserId,
                    TccApplicationId = applicationInfo.TccApplicationId,
                    ApprovalType = (int)ApprovalTypeEnum.Reversal,
                    ItemRefNo = reversalInfo.ItemRefNo
                };

                if (!tcc.AppUserRoleEnum.IsIn(AppUserRoleEnum.PreApprover))
                {
                    reversalInfo.ApprovalCount += 1;
                }

                if (tcc.AppUserRoleEnum.IsIn(AppUserRoleEnum.PostingOfficer) && tcc.ApprovalStatus == false)
                {
                    reversalInfo.IsDeleted = true;
                }
                else if (tcc.AppUserRoleEnum.IsIn(AppUserRoleEnum.PostingOfficer) && reversalInfo.MaxApprovalCount == reversalInfo.ApprovalCount)
                {
                    reversalInfo.IsValidated = true;
                }

                if (tcc.AppUserRoleEnum.IsIn(AppUserRoleEnum.Approver))
                {
                    //check operation status

                    if (reversalInfo.IsValidated == true && reversalInfo.IsApproved == null)
                    {
                        reversalInfo.IsApproved = tcc.ApprovalStatus.Value;


                        if (tcc.ApprovalStatus == true)
                        {
                            tccInfo.IsDeleted = true;
                            applicationInfo.IsValid = false;

                            var postedBy = userInfo.Fullname + "<" + userInfo.Username + ">";

                            _context.ProcessAssessmentPaymentMappingForReversalV2(_merchant.MerchantId, tcc.TaxPayerReferenceNumber, applicationInfo.TccApplicationId, postedBy,@"Reversal");
                            
                        }

                        if (tcc.ApprovalStatus == false)
                        {
                            reversalInfo.IsDeleted = true;

                        }

                    }


                    else
                    {
                        response.StatusMessage = "This request cannot be treated. Kindly refresh the page and try again.";
                        return response;

                    }

                }




                reversalInfo.TccApprovalDetails.Add(newApprovalDetails);


                _context.SaveChanges();

                response.Status = true;
                response.StatusMessage = "Transaction Successful";


            }
            catch (DbEntityValidationException dbex)
            {
                var info = dbex.Humanize();
                response.StatusMessage = info.ToJsonString(true, true);
                CyveNoLog.Log.Error(info.ToJsonString(true, true));
                CyveNoLog.Log.ErrorException("DbEntityValidationException Exception", dbex);
            }
            catch (Exception ex)
            {

                response.StatusMessage = ex.Message;
                CyveNoLog.LogException(ex);

            }
            return response;
        }


        public IQueryable<TccReversalViewModel> GetTccReversalView(ServiceUserInfo userInfo, bool isApproval = false)
        {
            var transOffice = userInfo.RevenueOffices;


            var res = from a in this._context.TccReversals
                      join b in this._context.TaxCertificates on a.TccNo equals b.TccNo
                      where
                      a.MerchantId == _merchant.MerchantId &&
                      b.MerchantId == _merchant.MerchantId &&
                      transOffice.Contains(b.RevenueOfficeId) &&
                      !b.IsDeleted &&
                      !a.IsDeleted && (!isApproval && a.IsValidated == null ||
                                       (isApproval && (a.IsValidated == true && a.IsApproved == null))) &&
                      a.TccApprovalDetails.All(x => x.UserId != userInfo.UserId)

                      select new TccReversalViewModel()
                      {
                          TccReversalId = a.TccReversalId,
                          MerchantId = a.MerchantId,
                          MerchantCode = this._merchantCode,
                          TccNo = a.TccNo,
                          TaxPayerReferenceNumber = a.TaxPayerReferenceNumber,
                          PayerUtin = b.Utin,
                          PayerName = b.Lastname + " " + b.Firstname + " " + b.Othernames,
                          CreatedBy = a.CreatedBy,
                          CreatedDate = a.CreatedDate
                      };


            return res;
        }

        public List<PayerAssessmentDetails> GetPayerAssessmentsForObjection(string referenceNumber)
        {
            return this._context.Assessments.Where(x =>
                    x.MerchantId == _merchant.MerchantId && x.TaxPayerReferenceNumber == referenceNumber && x.IsValid &&
                    x.IsValidated == true && x.IsApproved == true &&
                    !x.IsDeleted &&
                    !x.TaxCertificatePaymentDetails.Any(y => !y.TaxCertificate.IsDeleted)).OrderByDescending(x => x.AssessmentYear)
                .Take(3).MapToPayerAssessmentDetails().ToList();

        }

        public CyveNoResponse PostPayerAssessmentsForObjection(AssessmentObjectionDto assInfo, ServiceUserInfo userInfo, Func<string, int, List<string>> saveDocumentsFunc)
        {
            var response = new CyveNoResponse();
            try
            {
                var ass = this._context.Assessments.SingleOrDefault(x =>
                    x.MerchantId == _merchant.MerchantId && x.AssessmentId == assInfo.AssessmentId &&
                    x.IsValid && !x.IsDeleted);

                if (ass == null)
                {
                    response.StatusMessage = "unknown assessment information";

                    return response;
                }


                if (this._context.AssessmentObjections.Where(x => x.AssessmentId == ass.AssessmentId && x.IsValid)
                    .Any(x => x.IsApproved == null))
                {
                    response.StatusMessage = "Objection had previously been raised on this assessment and it's undergoing approval";

                    return response;
                }


                var maxApprovalLevel = GetMerchantLocalSettingValue<int>(MerchantLocalSettingEnum.MaximumNumberOfObjectionPostingOfficer);


                var newObjectionRefNumber = ass.AssessmentNo + "/" + RandomHelper.GenerateNumber(5);


                var newObjection = new AssessmentObjection
                {
                    ObjectionRefNo = newObjectionRefNumber,
                    GrossIncome = assInfo.Income,
                    IsValid = true,
                    IsValidated = null,
                    IsApproved = null,
                    MaxApprovalCount = maxApprovalLevel,
                    ApprovalCount = 0,
                    CreatedBy = userInfo.Fullname + "<" + userInfo.Username + ">",
                    CreatedDate = DateTime.Now
                };

                var newObjectionDetail = new AssessmentObjectionDetail
                {
                    GrossIncome = newObjection.GrossIncome,
                    Tax = newObjection.Tax,
                    ApprovalStatus = assInfo.Status,
                    ApprovedBy = newObjection.CreatedBy,
                    ApprovedDate = newObjection.CreatedDate,
                    ApprovedComment = assInfo.Comments,
                    UserId = userInfo.UserId

                };

                newObjection.AssessmentObjectionDetails.Add(newObjectionDetail);

                var savedDocuments = saveDocumentsFunc.Invoke(ass.TaxPayerReferenceNumber, ass.AssessmentYear);
                if (savedDocuments != null && savedDocuments.Any())
                {
                    CyveNoLog.Log.Debug(savedDocuments);
                    foreach (var file in savedDocuments)
                    {
                        newObjection.AssessmentObjectionDocuments.Add(new AssessmentObjectionDocument
                        {
                            DocumentPath = file
                        });
                    }
                    
                }



                ass.AssessmentObjections.Add(newObjection);

                this._context.AssessmentObjections.Add(newObjection);

                this._context.SaveChanges();


                response.Status = true;
                response.StatusMessage = "Objection has been submitted sucessfully";
                response.ResponseObject = newObjection.ObjectionRefNo;


            }
            catch (DbEntityValidationException dbex)
            {
                var info = dbex.Humanize();
                response.StatusMessage = info.ToJsonString(true, true);
                CyveNoLog.Log.Error(info.ToJsonString(true, true));
                CyveNoLog.Log.ErrorException("DbEntityValidationException Exception", dbex);
            }
            catch (Exception ex)
            {

                response.StatusMessage = ex.Message;
                CyveNoLog.LogException(ex);
            }

            return response;
        }
    }
}
