/*
 * Maps entities to the DTOs, settings and returns records that callers use, and holds a few
 * context lookups. A PlatformUser is turned into UserSettings, with its payer or agent found
 * through PlatformUserRelations by class type "I" or "O". A relation carrying a fresh
 * UserActivation can be attached to a user, and a payer or agent can become a new PlatformUser.
 * Each returns list mapper returns an empty list on null input, and several drop rows with
 * non-positive amounts. The fiscal-period and assessment-number helpers read the context directly.
 */
using GalriNo.Extensions;
using GalriNo.Utilities;
using CyveNo.Core;
using CyveNo.Core.Domain;
using CyveNo.Core.Domain.Dto;
using CyveNo.Core.Security;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CyveNo.Data.Entity
{
    public static partial class ContextExtensions
    {
        /// <summary>
        /// Returns null for a null merchant. The logo is taken from MerchantSetting only when that
        /// setting exists.
        /// </summary>
        public static MerchantDto MapToMerchantDto(this Merchant merchant)
        {
            if (merchant == null) return null;
            return new MerchantDto()
            {
                MerchantCode = merchant.MerchantCode,
                MerchantName = merchant.MerchantName,
                MerchantLogoUrl = merchant.MerchantSetting?.LogoUrl
            };
        }
        /// <summary>
        /// Builds session settings for a platform user, taking merchant fields from user.Merchant.
        /// UserType is cast straight from RoleId, so role IDs must line up with UserType values.
        /// </summary>
        public static UserSettings MapToUserSettings(this PlatformUser user)
        {
            if (user == null) return null;

            var merchant = user.Merchant;

            var result = new UserSettings
            {
                UserId = user.UserId,
                Username = user.Username,
                Fullname = user.FirstName + " " + user.LastName,
                PhoneNo = user.Telephone,
                EmailAddress = user.Email,
                CreatedDate = user.CreatedDate,
                UserType = (UserType)user.RoleId,
                MerchantId = user.MerchantId,
                MerchantCode = user.Merchant.MerchantCode,
                MerchantName = user.Merchant.MerchantName,
                MerchantLogo = user.Merchant.MerchantSetting?.LogoUrl
            };

            // Self-service users get their reference number and TIN from the linked payer or
            // agent; all other users get their revenue office IDs instead.
            if (result.IsSelfServiceUser)
            {
                string referenceNumber = null, userTin = null;
                // Tax payers are linked through class "I"; every other self-service type is looked
                // up under class "O".
                var userClassType = result.UserType == UserType.TaxPayer ? "I" : "O";

                // SingleOrDefault throws when the user has more than one relation of that class.
                // With none, the reference number and TIN stay null.
                var userRelation = user.PlatformUserRelations.SingleOrDefault(x => x.ClassType == userClassType);

                if (userRelation != null)
                {
                    switch (result.UserType)
                    {
                        case UserType.TaxPayer:
                            referenceNumber = userRelation.TaxPayerReferenceNumber;
                            result.UserPicUrl = userRelation.TaxPayer.TaxPayerBiometric?.Photograph;
                            userTin = userRelation.TaxPayer.PayerUtin;
                            // A payer with an agent reference number is reported as corporate, one
                            // without as individual.
                            result.PayerType = userRelation.TaxPayer.TaxAgentReferenceNumber == null ? PayerType.Individual : PayerType.Corporate;
                            break;
                        // Self-service types other than TaxPayer and TaxAgent match no case and
                        // keep null reference and TIN.
                        case UserType.TaxAgent:
                            referenceNumber = userRelation.TaxAgentReferenceNumber;
                            userTin = userRelation.TaxAgent.TaxAgentUtin;
                            break;
                    }
                }

                result.ReferenceNumber = referenceNumber;
                result.UserTin = userTin;
            }
            else
            {
                // This list is empty when the user has no revenue office rows.
                result.RevenueOffices = user.PlatformUserRevenueOffices.Select(x => x.RevenueOfficeId).ToList();
            }

            return result;
        }

        /// <summary>
        /// Creates an unused activation record whose issue and expiry times come from local time.
        /// The expiry is the configured number of days after issue; with a setting of 3, a code
        /// issued at noon expires three days later at noon.
        /// </summary>
        public static UserActivation NewUserActivation(string email, string activationCode, UserActivationTypeEnum activationType)
        {
            return new UserActivation
            {
                ActivationCode = activationCode,
                IssuedDate = DateTime.Now,
                ExpiryDate = DateTime.Now.AddDays(CyveNoConfigs.ActivationExpiryPeriodInDays),
                EmailAddress = email,
                ActivationTypeId = (int)activationType,
                IsUsed = false
            };
        }

        /// <summary>
        /// Adds a new activation to the user's relation, creating the relation when the user has
        /// none.
        /// </summary>
        public static PlatformUserRelation MapToPlatformUserRelation(this PlatformUser user, string activationCode, UserActivationTypeEnum activationType)
        {
            var roleId = (UserType)user.RoleId;
            var classType = "T";
            // The class type is "I" for tax payers, "O" for tax agents, and stays "T" for any
            // other role.
            if (roleId.IsIn(UserType.TaxPayer))
            {
                classType = "I";
            }
            else if (roleId.IsIn(UserType.TaxAgent))
            {
                classType = "O";
            }

            // SingleOrDefault has no filter here, so a user with two or more relations throws. An
            // existing relation keeps its own class type; the computed one is applied only to a
            // new relation.
            var userRelation = user.PlatformUserRelations.SingleOrDefault();

            if (userRelation == null)
            {
                userRelation = new PlatformUserRelation
                {
                    PlatformUser = user,
                    ClassType = classType
                };
            }

            // The activation uses the user's email and is attached to the relation, not directly
            // to the user.
            var activation = NewUserActivation(user.Email, activationCode, activationType);
            userRelation.UserActivations.Add(activation);

            return userRelation;
        }

        /// <summary>
        /// Copies the mail server connection details along with the merchant name. The logo is set
        /// only when the merchant has settings, and MerchantUrl is always left empty.
        /// </summary>
        public static MailSettingsDto MapToMailSettingsDto(this MerchantMailSetting merchant)
        {
            return new MailSettingsDto
            {
                MerchantName = merchant.Merchant.MerchantName,
                Host = merchant.Host,
                Username = merchant.Username,
                Password = merchant.Password,
                EnableSsl = merchant.EnableSsl,
                Port = merchant.Port,
                SenderDisplayName = merchant.SenderDisplayName,
                MerchantLogo = merchant.Merchant.MerchantSetting?.LogoUrl,
                MerchantUrl = string.Empty
            };
        }

        /// <summary>
        /// Builds settings from whichever party the relation points to: "O" uses the tax agent, "I"
        /// the tax payer, and any other class the platform user. Only the platform-user case fills
        /// Username, UserId and UserType. The first two give merchant, email and full name only.
        /// </summary>
        public static UserSettings MapToUserSettings(this PlatformUserRelation userRelation)
        {
            if (userRelation == null) return null;

            var taxPayer = userRelation.TaxPayer;
            var taxAgent = userRelation.TaxAgent;
            var platformUser = userRelation.PlatformUser;

            if (userRelation.ClassType == "O")
            {
                return new UserSettings
                {
                    MerchantName = taxAgent.Merchant.MerchantName,
                    MerchantCode = taxAgent.Merchant.MerchantCode,
                    MerchantId = taxAgent.MerchantId,
                    EmailAddress = taxAgent.Email,
                    Fullname = taxAgent.TaxAgentName
                };
            }
            if (userRelation.ClassType == "I")
            {
                return new UserSettings
                {
                    MerchantName = taxPayer.Merchant.MerchantName,
                    MerchantCode = taxPayer.Merchant.MerchantCode,
                    MerchantId = taxPayer.MerchantId,
                    EmailAddress = taxPayer.Email,
                    Fullname = taxPayer.PayerName
                };
            }

            return new UserSettings
            {
                MerchantName = platformUser.Merchant.MerchantName,
                MerchantCode = platformUser.Merchant.MerchantCode,
                MerchantId = platformUser.MerchantId,
                EmailAddress = platformUser.Email,
                Fullname = platformUser.UserFullname,
                Username = platformUser.Username,
                UserId = platformUser.UserId,
                UserType = (UserType)platformUser.RoleId
            };
        }

        /// <summary>
        /// Picks the agent when the class type is "O" and the payer otherwise, looked up by the
        /// relation's matching reference number, then builds a new PlatformUser from it. Both
        /// lookups use SingleOrDefault, so duplicate reference numbers throw.
        /// </summary>
        public static PlatformUser MapToPlatformUser(this PlatformUserRelation userRelation, CyveNoSuiteDataContext context, UserActivationTypeEnum activationType, string password = null)
        {
            return userRelation.ClassType == "O" ?
                context.TaxAgents.SingleOrDefault(x => x.TaxAgentReferenceNumber == userRelation.TaxAgentReferenceNumber).MapToPlatformUser(activationType, password) :
                context.TaxPayers.SingleOrDefault(x => x.TaxPayerReferenceNumber == userRelation.TaxPayerReferenceNumber).MapToPlatformUser(activationType, password);
        }

        /// <summary>
        /// Builds a self-created agent user. The email serves as both username and email address,
        /// and the agent name goes into FirstName. Activation is not required, lockout is off,
        /// IsSetPassword is false and the role is TaxAgent.
        /// </summary>
        public static PlatformUser MapToPlatformUser(this TaxAgent agent, UserActivationTypeEnum activationType, string password = null)
        {
            string passwordHash = null;
            // A password is hashed only when it is non-blank; otherwise PasswordHash stays null.
            if (!string.IsNullOrWhiteSpace(password))
            {
                passwordHash = EncryptionHelper.HashPassword(password);
            }

            return new PlatformUser()
            {
                MerchantId = agent.MerchantId,
                FirstName = agent.TaxAgentName,
                Username = agent.Email,
                PasswordHash = passwordHash,
                Email = agent.Email,
                Telephone = agent.PhoneNo,
                IsActive = agent.IsActive,
                CreatedDate = DateTime.Now,
                CreatedBy = "Self",
                IsActivationRequired = false,
                LockoutEnabled = false,
                AccessFailedCount = 0,
                IsSetPassword = false,
                RoleId = (int)UserType.TaxAgent,
                ActivationTypeId = (int)activationType
            };
        }

        /// <summary>
        /// Payer counterpart of the agent mapping. It copies first and last name, uses role
        /// TaxPayer, and handles the password and flags the same way.
        /// </summary>
        public static PlatformUser MapToPlatformUser(this TaxPayer payer, UserActivationTypeEnum activationType, string password = null)
        {
            string passwordHash = null;
            if (!string.IsNullOrWhiteSpace(password))
            {
                passwordHash = EncryptionHelper.HashPassword(password);
            }

            return new PlatformUser()
            {
                MerchantId = payer.MerchantId,
                FirstName = payer.FirstName,
                LastName = payer.LastName,
                Username = payer.Email,
                PasswordHash = passwordHash,
                Email = payer.Email,
                Telephone = payer.PhoneNo,
                IsActive = payer.IsActive,
                CreatedDate = DateTime.Now,
                CreatedBy = "Self",
                IsActivationRequired = false,
                LockoutEnabled = false,
                AccessFailedCount = 0,
                IsSetPassword = false,
                RoleId = (int)UserType.TaxPayer,
                ActivationTypeId = (int)activationType
            };
        }

        /// <summary>
        /// Reads a merchant's setting of the given type and converts its stored Value with
        /// To&lt;T&gt;. If several rows match, the first one the database returns is used.
        /// </summary>
        public static T GetMerchantLocalSettingValue<T>(this CyveNoSuiteDataContext context, int merchantId, MerchantLocalSettingEnum localSettingEnum)
        {
            var setting = context.MerchantLocalSettings.FirstOrDefault(x => x.MerchantId == merchantId && x.SettingTypeCode == (int)localSettingEnum);

            // With no matching row the result is default(T), for example 0 for int or null for
            // string.
            if (setting == null) return default;

            return setting.Value.To<T>();
        }

        /// <summary>
        /// Returns one lookup type's items as name and code pairs, sorted by name, as a query.
        /// </summary>
        public static IQueryable<NameValue<int>> GetGenericLookupItems(this CyveNoSuiteDataContext context, GenericLookupTypeEnum lookupType)
        {
            return context.GenericLookupItems.Where(x => x.LookupTypeId == (int)lookupType)
                .Select(x => new NameValue<int>
                {
                    Name = x.LookupItemName,
                    Value = x.LookupItemCode
                })
                .OrderBy(x => x.Name);

        }

        /// <summary>
        /// Computes the next sequence number for a payer's assessments within one period: the
        /// highest AssessmentCount plus one, or 1 when none exist. For example, counts 1, 2 and 4
        /// give 5.
        /// </summary>
        public static int GetNextAssessmentNo(this CyveNoSuiteDataContext context, int merchantId, string taxPayerReferenceNumber, int periodId)
        {
            var maxAssessmentNo = 0;
            var assessments = context.Assessments.Where(x =>
                x.MerchantId == merchantId
                && x.TaxPayerReferenceNumber == taxPayerReferenceNumber
                && x.PeriodID == periodId
                );

            // The Any check is needed because Max over an empty set in a database query yields
            // NULL, which cannot be materialized into an int and throws.
            var hasResult = assessments.Any();
            if (hasResult)
            {
                maxAssessmentNo = assessments.Max(x => x.AssessmentCount);
            }

            return maxAssessmentNo + 1;
        }

        /// <summary>
        /// Maps business income rows, keeping only positive amounts. Amount becomes NetProfit, and
        /// IncomeSource is converted with Convert.ToInt32 into BusinessTypeId, so it must hold an
        /// integer value.
        /// </summary>
        public static List<PayerReturnsBusinessItem> MapToPayerReturnsBusinessItems(this List<TaxReturnsBusinessIncomeViewModel> items)
        {
            if (items == null || !items.Any()) return new List<PayerReturnsBusinessItem>();

            return items.Where(x => x.Amount > 0).Select(x => new PayerReturnsBusinessItem
            {
                BusinessName = x.BusinessName,
                DateCommenced = x.CommencedDate,
                NetProfit = x.Amount,
                BusinessTypeId = Convert.ToInt32(x.IncomeSource),
                IncomeSourceType = x.IncomeSourceType,
                Withholding = x.Withholding
            })
            .ToList();
        }

        /// <summary>
        /// Maps employment entries one to one, skipping null entries.
        /// </summary>
        public static List<PayerReturnsEmploymentItem> MapToTaxPayerReturnsEmploymentInfo(this List<TaxPayerReturnsEmploymentInfo> items)
        {
            var result = new List<PayerReturnsEmploymentItem>();
            if (items == null || items.Count == 0) return result;

            foreach (var output in items)
            {
                if (output == null) continue;

                var employmentIncomeSource = new List<PayerReturnsEmploymentItemDetail>();
                if (output.EmploymentIncomeSource != null)
                {
                    foreach (var x in output.EmploymentIncomeSource)
                    {
                        // Null sources and sources with zero or negative amounts are skipped. An
                        // entry whose sources are all skipped is still kept, with an empty detail
                        // list.
                        if (x == null || x.Amount <= 0) continue;

                        employmentIncomeSource.Add(new PayerReturnsEmploymentItemDetail
                        {
                            ReturnsItemId = x.ReturnsId,
                            Amount = x.Amount
                        });
                    }
                }

                // A missing employer name or designation becomes an empty string, and a missing
                // employment date becomes the current UTC time.
                result.Add(new PayerReturnsEmploymentItem
                {
                    EmployerName = output.Name ?? string.Empty,
                    Designation = output.Designation ?? string.Empty,
                    EmploymentDate = output.EmploymentDate ?? DateTime.UtcNow,
                    LastPromotionDate = output.PromotionDate,
                    PayerReturnsEmploymentItemDetails = employmentIncomeSource
                });
            }
            return result;
        }

        /// <summary>
        /// Keeps items with a positive Amount and returns an empty list when none qualify.
        /// </summary>
        public static List<PayerReturnsNonTaxableIncomeItem> MapToPayerReturnsNonTaxableIncomeItems(this List<TaxReturnsIncomeAmountViewModel> items)
        {
            if (items == null || !items.Any(x => x.Amount > 0)) return new List<PayerReturnsNonTaxableIncomeItem>();

            return items.Where(x => x.Amount > 0).Select(x => new PayerReturnsNonTaxableIncomeItem
            {
                ReturnsItemId = x.ReturnsId,
                Amount = x.Amount
            })
            .ToList();
        }

        /// <summary>
        /// An item is kept when tax was deducted, whatever its gross amount. For example, gross 0
        /// with 50 deducted is kept, while gross 1000 with 0 deducted is dropped.
        /// </summary>
        public static List<PayerReturnsIncomeWithDeductionItem> MapToPayerReturnsIncomeWithDeductionItems(this List<TaxReturnsIncomeTaxDeductedViewModel> items)
        {
            if (items == null || !items.Any(x => x.AmountDeducted > 0)) return new List<PayerReturnsIncomeWithDeductionItem>();

            return items.Where(x => x.AmountDeducted > 0).Select(x => new PayerReturnsIncomeWithDeductionItem
            {
                ReturnsItemId = x.ReturnsId,
                GrossAmount = x.Amount,
                TaxDeducted = x.AmountDeducted
            })
                .ToList();
        }

        /// <summary>
        /// Other income keeps positive amounts and uses ReturnsName as the description.
        /// </summary>
        public static List<PayerReturnsOtherIncomeItem> MapToPayerReturnsOtherIncomeItems(this List<TaxReturnsIncomeAmountViewModel> items)
        {
            if (items == null || !items.Any(x => x.Amount > 0)) return new List<PayerReturnsOtherIncomeItem>();

            return items.Where(x => x.Amount > 0).Select(x => new PayerReturnsOtherIncomeItem
            {
                IncomeDescription = x.ReturnsName,
                Amount = x.Amount
            })
            .ToList();
        }

        /// <summary>
        /// There is no amount filter, so every item is mapped. Each item must have BirthDate set,
        /// because reading Value on a null BirthDate throws InvalidOperationException.
        /// </summary>
        public static List<PayerReturnsChildrenAllowanceItem> MapToPayerReturnsChildrenAllowanceItems(this List<TaxPayerReturnsChildrenAllowanceInfo> items)
        {
            if (items == null || !items.Any()) return new List<PayerReturnsChildrenAllowanceItem>();

            return items.Select(x => new PayerReturnsChildrenAllowanceItem
            {
                ChildName = x.ChildName,
                BirthDate = x.BirthDate.Value,
                SchoolVocation = x.SchoolVocation,
                CountryCode = x.CountryCode,
                Amount = x.Amount
            })
            .ToList();
        }

        /// <summary>
        /// Every item is mapped, and Nature is stored as a lookup code whose lookup type is fixed
        /// to Relation.
        /// </summary>
        public static List<PayerReturnsDependentRelativeItem> MapToPayerReturnsDependentRelativeItems(this List<TaxPayerReturnsDependentRelativeInfo> items)
        {
            if (items == null || !items.Any()) return new List<PayerReturnsDependentRelativeItem>();

            return items.Select(x => new PayerReturnsDependentRelativeItem
            {
                DependentName = x.Name,
                PhoneNo = x.PhoneNo,
                DependentIncome = x.Income,
                AmountSpent = x.AmountSpent,
                LookupItemCode = x.Nature,
                LookupTypeId = (int)GenericLookupTypeEnum.Relation
            })
            .ToList();
        }

        /// <summary>
        /// Returns an empty item rather than null when the input is null, unnamed or not insured,
        /// so callers always receive an object. Otherwise LifeAssuranceSource must be non-null,
        /// since its rows are mapped into the detail list.
        /// </summary>
        public static PayerReturnsLifeAssuranceItem MapToPayerReturnsLifeAssuranceItem(this TaxPayerReturnsLifeAssuranceInfo item)
        {
            if (item == null || item.InsuranceName.IsNullOrWhiteSpace() || !item.IsInsured) return new PayerReturnsLifeAssuranceItem();

            return new PayerReturnsLifeAssuranceItem
            {
                InsuranceName = item.InsuranceName,
                PolicyNo = item.PolicyNo,
                IsSelfInsured = item.IsSelfInsured,
                SumInsured = item.SumInsured,
                MaturityDate = item.MaturityDate,
                PayerReturnsLifeAssuranceItemDetails = item.LifeAssuranceSource.Select(x => new PayerReturnsLifeAssuranceItemDetail
                {
                    ReturnsItemId = x.ReturnsTypeId,
                    Amount = x.Amount
                })
                .ToList()
            };
        }

        /// <summary>
        /// Maps every item: ReturnsName becomes the provider name and Amount becomes the total
        /// deductions.
        /// </summary>
        public static List<PayerReturnsHealthInsuranceItem> MapToPayerReturnsHealthInsuranceItems(this List<TaxPayerReturnsInsuranceInfo> items)
        {
            if (items == null || !items.Any()) return new List<PayerReturnsHealthInsuranceItem>();

            return items.Select(x => new PayerReturnsHealthInsuranceItem
            {
                ProviderName = x.ReturnsName,
                PolicyNo = x.IssurancePolicyNo,
                TotalDeductions = x.Amount
            })
            .ToList();
        }

        /// <summary>
        /// Returns an empty item when the input is null or unnamed. Otherwise the name, policy
        /// number and amount become provider, policy and total contributions.
        /// </summary>
        public static PayerReturnsPensionItem MapToPayerReturnsPensionItem(this TaxPayerReturnsPensionInfo item)
        {
            if (item == null || item.Name.IsNullOrWhiteSpace()) return new PayerReturnsPensionItem();

            return new PayerReturnsPensionItem
            {
                ProviderName = item.Name,
                PolicyNo = item.PolicyNo,
                TotalContributions = item.Amount
            };
        }

        /// <summary>
        /// Takes the same input type and follows the same rule as the pension mapper, producing a
        /// housing fund item instead.
        /// </summary>
        public static PayerReturnsHousingFundItem MapToPayerReturnsHousingFundItem(this TaxPayerReturnsPensionInfo item)
        {
            if (item == null || item.Name.IsNullOrWhiteSpace()) return new PayerReturnsHousingFundItem();

            return new PayerReturnsHousingFundItem
            {
                ProviderName = item.Name,
                PolicyNo = item.PolicyNo,
                TotalContributions = item.Amount
            };
        }

        /// <summary>
        /// Returns the fiscal period with the given ID. Without an ID it returns the default period
        /// with the highest TaxYear.
        /// </summary>
        public static FiscalPeriod GetCurrentFiscalYear(this CyveNoSuiteDataContext context, int? periodId = default)
        {
            FiscalPeriod period;
            if (periodId.HasValue)
                period = context.FiscalPeriods.SingleOrDefault(x => x.PeriodID == periodId);
            else
                period = context.FiscalPeriods.OrderByDescending(x => x.TaxYear).FirstOrDefault(x => x.IsDefault);

            if (period == null)
            {
                // Reached when the requested ID has no row or no default period exists; the latest
                // TaxYear is used, so ID 99 with no such row returns the latest period. First
                // throws when the table is empty.
                period = context.FiscalPeriods.OrderByDescending(x => x.TaxYear).First();
            }

            return period;
        }

        /// <summary>
        /// Works like GetCurrentFiscalYear but without the IsDefault filter, so with no ID it
        /// returns the period with the highest TaxYear directly.
        /// </summary>
        public static FiscalPeriod GetCurrentFiscalYearForTheApplicationId(this CyveNoSuiteDataContext context, int? periodId = default)
        {
            FiscalPeriod period;
            if (periodId.HasValue)
                period = context.FiscalPeriods.SingleOrDefault(x => x.PeriodID == periodId);
            else
                period = context.FiscalPeriods.OrderByDescending(x => x.TaxYear).FirstOrDefault();

            // Only a requested ID with no row reaches this fallback, which returns the latest
            // period; an empty table makes First throw.
            if (period == null)
            {
                period = context.FiscalPeriods.OrderByDescending(x => x.TaxYear).First();
            }

            return period;
        }

    }
}
