namespace CyveNo.Data.Entity
{
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Data.Entity.Validation;
    using System.Linq;
    using GalriNo;
    using GalriNo.EntityFramework;
    using GalriNo.EntityFramework.Extensions;
    using GalriNo.Extensions;
    using GalriNo.Json.Extensions;
    using GalriNo.Linq.Extensions;
    using GalriNo.Utilities;
    using CyveNo.Core;
    using CyveNo.Core.Domain;
    using CyveNo.Core.Domain.Dto;
    using CyveNo.Core.Logging;

    public partial class EntityManager : DisposableObject
    {
        public CyveNoResponse PostAssessmentObjectionValidateDetails(AssessmentObjecttionDetailsApprovalDto input,
            ServiceUserInfo userInfo)
        {
            CyveNoResponse response = new CyveNoResponse();
            try
            {
                var assessmentObjection = _context.AssessmentObjections.FirstOrDefault(x =>
                    x.ObjectionId == input.ObjectionId && x.AssessmentId == input.AssessmentId &&
                    x.ObjectionRefNo == input.ObjectionRefNo &&
                    x.IsValid && (input.IsApproval || x.IsValidated == null) &&
                    (!input.IsApproval || (x.IsValidated == true && x.IsApproved == null)));


                if (assessmentObjection == null)
                {
                    response.StatusMessage = "unknown assessment objection information";
                    return response;
                }

                if (input.GetUserRoleEnum == AppUserRoleEnum.PlatformAdmin)
                {
                    if (input.IsApproval && input.Status)
                    {
                        var assessment = assessmentObjection.Assessment;
                        if (!assessment.IsValid || assessment.IsDeleted)
                        {
                            response.StatusMessage =
                                $"Assessment {assessment.AssessmentNo} has either been invalidated/reversed. Hence, objection approval is not required. Kindly disapprove this request.";
                            return response;
                        }
                        var tccertificate =
                            _context.TaxCertificates.FirstOrDefault(x =>
                                x.IsDeleted == false && x.TaxCertificatePaymentDetails.Any(y =>
                                    y.AssessmentId == assessment.AssessmentId));
                        if (tccertificate != null)
                        {
                            response.StatusMessage =
                                $"Assessment {assessment.AssessmentNo} cannot be invalidated because it has been used to process Tax Clearance Certificate {tccertificate.TccNo}";
                            return response;
                        }
                    }
                }

                var detail = new AssessmentObjectionDetail()
                {
                    GrossIncome = input.GrossIncome,
                    Tax = 0.00M,
                    ApprovalStatus = input.Status,
                    ApprovedBy = string.Concat(userInfo.Fullname, "<", userInfo.Username, ">"),
                    ApprovedDate = DateTime.Now,
                    ApprovedComment = input.Comments,
                    UserId = userInfo.UserId,
                };
                assessmentObjection.AssessmentObjectionDetails.Add(detail);
                if (input.GetUserRoleEnum == AppUserRoleEnum.PlatformOfficer)
                {
                    var assessment = assessmentObjection.Assessment;
                    if (!input.Status)
                    {
                        assessmentObjection.IsValidated = false;
                        assessmentObjection.IsValid = false;
                    }
                    else if (assessmentObjection.ApprovalCount == 0)
                    {
                        assessmentObjection.ApprovalCount += 1;
                    }
                    else if (assessmentObjection.MaxApprovalCount != assessmentObjection.ApprovalCount &&
                             assessmentObjection.ApprovalCount < assessmentObjection.MaxApprovalCount)
                    {
                        assessmentObjection.ApprovalCount += 1;
                        if (assessmentObjection.ApprovalCount == assessmentObjection.MaxApprovalCount)
                            assessmentObjection.IsValidated = true;
                        assessmentObjection.IsValid = true;
                    }
                    else if (assessmentObjection.ApprovalCount > assessmentObjection.MaxApprovalCount)
                    {
                        assessmentObjection.ApprovalCount = assessmentObjection.MaxApprovalCount;
                        assessmentObjection.IsValidated = true;
                    }
                    else if (assessmentObjection.MaxApprovalCount == assessmentObjection.ApprovalCount)
                    {
                        assessmentObjection.IsValidated = true;
                    }
                    
                }

                if (input.GetUserRoleEnum == AppUserRoleEnum.PlatformAdmin)
                {
                    assessmentObjection.IsApproved = input.Status;
                    if (assessmentObjection.IsApproved == true)
                    {
                        var assessment =
                            _context.Assessments.FirstOrDefault(x => x.AssessmentId == assessmentObjection.AssessmentId);
                        if (assessment == null)
                        {
                            response.StatusMessage = "Unable to retrieve assessment information";
                            return response;
                        }
                        assessment.IsDeleted = input.Status;
                        assessment.IsValid = false;
                        assessment.DeletedBy = string.Concat(userInfo.Fullname, "<", userInfo.Username, ">");
                        assessment.DeletedDate = DateTime.Now;
                        
                        var data = _context.EmployeeAnnualReturns.Where(x =>
                            x.TaxPayerReferenceNumber == assessment.TaxPayerReferenceNumber
                            && x.Year == assessment.AssessmentYear).ToList().FirstOrDefault();
                        var employeeReturnsId = data?.EmployeeReturnsId;
                        if (employeeReturnsId != null)
                        {
                            var details = _context.EmployeeAnnualReturnsItems.Where(x =>
                                x.EmployeeReturnsId == employeeReturnsId).ToList();
                            _context.EmployeeAnnualReturnsItems.RemoveRange(details);
                            var single = _context.EmployeeAnnualReturns.SingleOrDefault(x =>
                                x.EmployeeReturnsId == employeeReturnsId);
                            if (single != null)
                            {
                                _context.EmployeeAnnualReturns.Remove(single);
                            }
                            CyveNoLog.Log.Info(
                                $"Record was reversed due to reversal request sequel to approval - {data}");
                        }
                        

                        var ledger =
                            _context.GetLastGeneralLedgerTransaction(_merchant.MerchantId, input.ReferenceNumber);
                        if (ledger != null)
                        {
                            var generalLedger = new GeneralLedger()
                            {
                                Credit = assessment.TaxPayable,
                                Balance = ledger.Balance.ToDecimalOrDefault() +
                                          assessment.TaxPayable.ToDecimalOrDefault(),
                                Debit = null,
                                TaxPayerReferenceNumber = assessment.TaxPayerReferenceNumber,
                                ReferenceNo = assessment.AssessmentNo,
                                Narration =
                                    $"{assessment.AssessmentYear} Assessment Reversal",
                                LedgerTransTypeId = (int) LedgerTransactionTypeEnum.Reversal,
                                Remarks = "Reversed",
                                CreatedBy = string.Concat(userInfo.Fullname, "<", userInfo.Username, ">"),
                                MerchantId = assessment.MerchantId,
                                CreatedDate = DateTime.Now
                            };
                            _context.GeneralLedgers.Add(generalLedger);
                        }
                    }
                    else if (assessmentObjection.IsApproved == false)
                    {
                        var assessment1 = _context.Assessments.AsNoTracking()
                            .First(x => x.AssessmentId == assessmentObjection.AssessmentId);
                        CyveNoLog.Log.Info(assessment1);
                    }
                }
                _context.SaveChanges();
                response.Status = true;
                response.StatusMessage = "Transaction Successful";
                response.ResponseObject = assessmentObjection.ObjectionRefNo;
            }
            catch (DbEntityValidationException e)
            {
                var errorList = e.Humanize();
                response.StatusMessage = errorList.ToJsonString<List<NameValue>>();
                CyveNoLog.Log.Error(errorList.ToJsonString<List<NameValue>>());
                CyveNoLog.Log.ErrorException("DbEntityValidationException Exception", e);
            }
            catch (Exception exception)
            {
                response.StatusMessage = exception.Message;
                CyveNoLog.LogException(exception);
            }

            return response;
        }

        public IQueryable<UserAccountDto> GetUsers(bool isMerchantAdmin = true)
        {
            var roleIds = new List<int>() {1, 2, 3, 8, 4};
            var data = _context.PlatformUsers
                .Where(x => x.MerchantId == _merchant.MerchantId)
                .WhereIf(isMerchantAdmin, x => roleIds.Contains(x.RoleId));

            return data.MapToUserAccountDtos();
        }

        public IQueryable<UserAccountDto> GetUserByRoleId(int roleId)
        {
            var data = _context.PlatformUsers
                .Where(x => x.MerchantId == _merchant.MerchantId && x.RoleId == roleId);

            return data.MapToUserAccountDtos();
        }

        public CyveNoResponse ProcessUserAction(UserAccountAction userAction, List<long> userIds,
            ServiceUserInfo userInfo)
        {
            CyveNoResponse response = new CyveNoResponse();
            try
            {
                var records = _context.PlatformUsers
                    .Where(x => x.MerchantId == _merchant.MerchantId && userIds.Contains(x.UserId))
                    .WhereIf(userAction == UserAccountAction.Activate, x => !x.IsActive)
                    .WhereIf(userAction == UserAccountAction.Deactivate, x => x.IsActive)
                    .WhereIf(userAction == UserAccountAction.Unlock, x => x.LockoutEnabled);

                if (records.Count() != userIds.Count)
                {
                    response.StatusMessage = "Inconsistent record count. Please reload the page and try again.";
                    return response;
                }

                foreach (var record in records)
                {
                    switch (userAction)
                    {
                        case UserAccountAction.Activate:
                            record.IsActive = true;
                            break;
                        case UserAccountAction.Deactivate:
                            record.IsActive = false;
                            break;
                        case UserAccountAction.Unlock:
                            record.LockoutEnabled = false;
                            record.AccessFailedCount = 0;
                            break;
                    }
                }

                _context.SaveChanges();
                response.Status = true;
                response.StatusMessage = "Transaction Successful!!!";
            }
            catch (DbEntityValidationException e)
            {
                var errorList = e.Humanize();
                response.StatusMessage = errorList.ToJsonString<List<NameValue>>();
                CyveNoLog.Log.Error(errorList.ToJsonString<List<NameValue>>());
                CyveNoLog.Log.ErrorException("DbEntityValidationException Exception", e);
            }
            catch (Exception exception)
            {
                response.StatusMessage = exception.Message;
                CyveNoLog.LogException(exception);
            }

            return response;
        }

        public List<NameValue<int>> GetUserRoles()
        {
            var roleIds = new List<int>() {1, 2, 3, 8};
            var data = _context.PlatformRoles.Where(x => roleIds.Contains(x.RoleId))
                .AsEnumerable().Select(x => new NameValue<int>()
                {
                    Name = ((UserType) x.RoleId).ToDisplayName(),
                    Value = x.RoleId
                }).ToList();

            return data;
        }

        public CyveNoResponse PostCreateUser(UserAccountViewModel userAccountViewModel, ServiceUserInfo userInfo,
            out NameValue nameValue)
        {
            CyveNoResponse response = new CyveNoResponse();
            nameValue = null;
            try
            {
                var user = _context.IsPlatformUserExist(_merchant.MerchantId, userAccountViewModel.Email);
                if (user != null)
                {
                    response.StatusMessage = "User [" + user.Username + "] already exist.";
                    return response;
                }

                if (userAccountViewModel.AccessRight.All(x => x != 1))
                {
                    userAccountViewModel.AccessRight.Add(1);
                }

                user = new PlatformUser()
                {
                    MerchantId = _merchant.MerchantId,
                    Username = userAccountViewModel.Email,
                    PasswordHash = null,
                    Email = userAccountViewModel.Email,
                    FirstName = userAccountViewModel.FirstName.ToPascalCase(),
                    LastName = userAccountViewModel.LastName.ToPascalCase(),
                    Telephone = userAccountViewModel.Telephone,
                    CreatedDate = DateTime.Now,
                    CreatedBy = userInfo.Fullname + "<" + userInfo.Username + ">",
                    IsActive = true,
                    IsSetPassword = true,
                    IsActivationRequired = true,
                    ActivationTypeId = (int) UserActivationTypeEnum.OnActivateEmail,
                    RoleId = userAccountViewModel.RoleId,
                    PlatformUserRevenueOffices = userAccountViewModel.RevenueOffices.Select(x =>
                        new PlatformUserRevenueOffice() {RevenueOfficeId = x}).ToList(),
                    PlatformAppUserMenus =
                        userAccountViewModel.AccessRight.Select(x => new PlatformAppUserMenu() {MenuItemId = x})
                            .ToList()
                };
                var activationCode = CyveNoCoreHelper.GenerateActivationReferenceNumber(_merchantCode);
                var relation =
                    user.MapToPlatformUserRelation(activationCode, UserActivationTypeEnum.OnActivateEmail);
                user.PlatformUserRelations.Add(relation);
                _context.PlatformUsers.Add(user);
                _context.SaveChanges();
                response.StatusMessage = "Transaction Successful";
                nameValue = new NameValue()
                {
                    Name = user.UserFullname,
                    Value = user.Username
                };
                response.ResponseObject = activationCode;
                response.Status = true;
            }
            catch (DbEntityValidationException e)
            {
                var errorList = e.Humanize();
                response.StatusMessage = errorList.ToJsonString<List<NameValue>>();
                CyveNoLog.Log.Error(errorList.ToJsonString<List<NameValue>>());
                CyveNoLog.Log.ErrorException("DbEntityValidationException Exception", e);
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
