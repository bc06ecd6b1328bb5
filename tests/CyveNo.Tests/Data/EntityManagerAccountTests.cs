/*
 * The account tests each make their own user through NewUser, so the failure counters, codes and
 * passwords they change touch no other test; they drive EntityManager and then read the stored
 * PlatformUser through Reload. They cover the statuses of ValidateUserLogin, the forgot-password
 * code flow and password change, while a few cases rely on accounts already present in the
 * database, such as the locked and inactive ones. The last test moves an assessment from the
 * validation queue to the approval queue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyveNo.Core.Domain;
using CyveNo.Core.Security;
using CyveNo.Data;
using CyveNo.Data.Entity;
using Xunit;

namespace CyveNo.Tests.Data
{
    /// <summary>Sign-in, activation codes and password change of EntityManager, on the seeded Effort database (merchant DEMO).</summary>
    public class EntityManagerAccountTests
    {
        private const string MerchantCode = "DEMO";
        /// <summary>
        /// NewUser stores this password hashed, so every test can sign in with it.
        /// </summary>
        private const string Password = "Passw0rd!";

        /// <summary>A staff user of its own (tests share the database), office 1, password <see cref="Password"/>.</summary>
        private static PlatformUser NewUser(Action<PlatformUser> change = null)
        {
            using (var context = new CyveNoSuiteDataContext())
            {
                // A fresh GUID makes Username and Email unique, so lookups by either find only
                // this user.
                var name = $"t{Guid.NewGuid():N}@demo.example";
                var user = new PlatformUser
                {
                    MerchantId = context.Merchants.Single(x => x.MerchantCode == MerchantCode).MerchantId,
                    FirstName = "Test", LastName = "User", Username = name, Email = name,
                    PasswordHash = EncryptionHelper.HashPassword(Password),
                    IsActive = true, CreatedDate = DateTime.Now, CreatedBy = "Test",
                    ActivationTypeId = (int)UserActivationTypeEnum.NewAccount, RoleId = (int)UserType.MerchantUser
                };
                // The expired-code test below attaches its activation to this relation row.
                user.PlatformUserRelations.Add(new PlatformUserRelation { ClassType = "T" });
                user.PlatformUserRevenueOffices.Add(new PlatformUserRevenueOffice { RevenueOfficeId = 1 });
                // The optional change runs after the defaults and before saving, so a test can
                // override any field, for instance clear PasswordHash for an account awaiting
                // activation.
                change?.Invoke(user);
                context.PlatformUsers.Add(user);
                context.SaveChanges();
                // The context is disposed on return, so the object holds only the values as saved;
                // tests read later state through Reload.
                return user;
            }
        }

        private static PlatformUser Reload(long userId)
        {
            using (var context = new CyveNoSuiteDataContext())
            {
                // A new context each time avoids cached entities, so the values are those
                // EntityManager wrote.
                return context.PlatformUsers.Single(x => x.UserId == userId);
            }
        }

        [Fact]
        public void Sign_in_succeeds_with_the_password_and_fails_with_a_wrong_one()
        {
            var user = NewUser();
            using (var em = new EntityManager(MerchantCode))
            {
                Assert.Equal(UserAuthStatus.Failed, em.ValidateUserLogin(user.Username, "wrong"));
                // One wrong password stores AccessFailedCount 1.
                Assert.Equal(1, Reload(user.UserId).AccessFailedCount);

                // Upper-casing the username still signs in, so the lookup ignores case; success
                // resets AccessFailedCount to 0 and sets LastLoginDate, checked after the block.
                Assert.Equal(UserAuthStatus.Success, em.ValidateUserLogin(user.Username.ToUpper(), Password));
                // An unknown username gives Failed, the same status as a wrong password.
                Assert.Equal(UserAuthStatus.Failed, em.ValidateUserLogin("nobody@demo.example", Password));
            }

            var signedIn = Reload(user.UserId);
            Assert.Equal(0, signedIn.AccessFailedCount);
            Assert.NotNull(signedIn.LastLoginDate);
        }

        [Fact]
        public void Repeated_wrong_passwords_lock_the_account()
        {
            var user = NewUser();
            using (var em = new EntityManager(MerchantCode))
            {
                Assert.Equal(UserAuthStatus.Failed, em.ValidateUserLogin(user.Username, "wrong"));
                Assert.Equal(UserAuthStatus.Failed, em.ValidateUserLogin(user.Username, "wrong"));
                // From a fresh count of 0, failures 1 and 2 return Failed and the third returns
                // Locked and sets LockoutEnabled.
                Assert.Equal(UserAuthStatus.Locked, em.ValidateUserLogin(user.Username, "wrong"));
                // Once locked, even the right password is refused with Locked.
                Assert.Equal(UserAuthStatus.Locked, em.ValidateUserLogin(user.Username, Password));
                // An account already locked in the database is refused the same way.
                Assert.Equal(UserAuthStatus.Locked, em.ValidateUserLogin("locked@demo.example", Password));
            }

            Assert.True(Reload(user.UserId).LockoutEnabled);
        }

        [Fact]
        public void Inactive_pending_and_expired_accounts_are_told_apart()
        {
            // The pending account has IsActivationRequired set and no password hash, yet it must
            // report PendingActivation rather than Failed.
            var pending = NewUser(x => { x.IsActivationRequired = true; x.PasswordHash = null; });
            // IsSetPassword on an otherwise normal user turns the right password into
            // PasswordExpired.
            var expired = NewUser(x => x.IsSetPassword = true);
            using (var em = new EntityManager(MerchantCode))
            {
                // This account comes from the database, not from NewUser, and reports Disabled.
                Assert.Equal(UserAuthStatus.Disabled, em.ValidateUserLogin("inactive@demo.example", Password));
                Assert.Equal(UserAuthStatus.PendingActivation, em.ValidateUserLogin(pending.Username, Password));
                Assert.Equal(UserAuthStatus.PasswordExpired, em.ValidateUserLogin(expired.Username, Password));
            }
        }

        [Fact]
        public void A_password_reset_code_is_verified_used_once_and_refused_when_expired()
        {
            var user = NewUser();
            using (var em = new EntityManager(MerchantCode))
            {
                // ProcessForgotEmail finds the user by email and returns the full name and the new
                // code in ResponseObject.
                var forgot = em.ProcessForgotEmail(user.Email);
                Assert.True(forgot.Status, forgot.StatusMessage);
                Assert.Equal("Test User", forgot.ResponseObject.Name);
                var code = forgot.ResponseObject.Value;
                // While a reset is pending, the old password gives PendingPasswordReset instead of
                // Success.
                Assert.Equal(UserAuthStatus.PendingPasswordReset, em.ValidateUserLogin(user.Username, Password));

                var verified = em.VerifyActivationCode(code, UserActivationTypeEnum.PasswordReset);
                Assert.True(verified.Status, verified.StatusMessage);
                Assert.Equal(user.UserId, verified.ResponseObject.UserId);
                // The code is checked together with its type: the same code asked for as
                // NewAccount is refused.
                Assert.False(em.VerifyActivationCode(code, UserActivationTypeEnum.NewAccount).Status);

                // UserPasswordReset takes the code as well as the new password and uses it up, so
                // a later VerifyActivationCode reports it as already used.
                var reset = em.UserPasswordReset(user.UserId, "N3wPassw0rd!", code);
                Assert.True(reset.Status, reset.StatusMessage);
                Assert.Equal(UserAuthStatus.Success, em.ValidateUserLogin(user.Username, "N3wPassw0rd!"));

                var reused = em.VerifyActivationCode(code, UserActivationTypeEnum.PasswordReset);
                Assert.False(reused.Status);
                Assert.Contains("already been used", reused.StatusMessage);
            }

            // An expired code is written straight to the database: NewUserActivation builds the
            // row and the test moves its dates into the past.
            string expiredCode;
            using (var context = new CyveNoSuiteDataContext())
            {
                var relation = context.PlatformUserRelations.First(x => x.UserId == user.UserId);
                // The GUID suffix keeps the code unique.
                var activation = ContextExtensions.NewUserActivation(user.Email, $"DEMO{Guid.NewGuid():N}", UserActivationTypeEnum.PasswordReset);
                // Issued three days ago and expired two days ago, so VerifyActivationCode must
                // refuse it by date.
                activation.IssuedDate = DateTime.Now.AddDays(-3);
                activation.ExpiryDate = DateTime.Now.AddDays(-2);
                relation.UserActivations.Add(activation);
                context.SaveChanges();
                expiredCode = activation.ActivationCode;
            }

            using (var em = new EntityManager(MerchantCode))
            {
                var expired = em.VerifyActivationCode(expiredCode, UserActivationTypeEnum.PasswordReset);
                Assert.False(expired.Status);
                Assert.Contains("expired", expired.StatusMessage);
                // A reset with the expired code is refused as well.
                Assert.False(em.UserPasswordReset(user.UserId, "Other1!", expiredCode).Status);
            }
        }

        [Fact]
        public void A_password_change_needs_the_current_password()
        {
            var user = NewUser();
            using (var em = new EntityManager(MerchantCode))
            {
                // A wrong current password is refused with this fixed message and no change.
                var refused = em.UserPasswordChange(user.UserId, "wrong", "N3wPassw0rd!");
                Assert.False(refused.Status);
                Assert.Equal("Current Password is incorrect", refused.StatusMessage);

                var changed = em.UserPasswordChange(user.UserId, Password, "N3wPassw0rd!");
                Assert.True(changed.Status, changed.StatusMessage);
                // After the change the old password fails and the new one succeeds.
                Assert.Equal(UserAuthStatus.Failed, em.ValidateUserLogin(user.Username, Password));
                Assert.Equal(UserAuthStatus.Success, em.ValidateUserLogin(user.Username, "N3wPassw0rd!"));
            }
        }

        [Fact]
        public void An_assessment_moves_from_the_validation_queue_to_the_approval_queue()
        {
            // A fixed payer reference; the assessment is attached to it directly through the
            // context.
            const string payer = "DEMOa0000000000000000000000000000002";
            long assessmentId;
            using (var context = new CyveNoSuiteDataContext())
            {
                // Built to enter the validation queue: IsValid true, IsValidated and IsApproved
                // left unset, office 1 so a validator holding offices 1 and 2 sees it, and
                // MaxApprovalCount 1.
                var assessment = new Assessment
                {
                    MerchantId = 1, AssessmentDate = DateTime.Now, AssessmentYear = 2025, AssessmentCount = 1,
                    AssessmentNo = $"2000000002/2025/{Guid.NewGuid():N}", TaxPayerReferenceNumber = payer, PeriodID = 5, Months = 12,
                    GrossIncome = 5000000m, TaxPayable = 500000m, TransactionId = Guid.NewGuid(), CreatedBy = "Test", CreatedDate = DateTime.Now,
                    RegMode = "TO", RevenueOfficeId = 1, MaxApprovalCount = 1, IsValid = true
                };
                context.Assessments.Add(assessment);
                context.SaveChanges();
                assessmentId = assessment.AssessmentId;
            }

            var validator = new ServiceUserInfo { UserId = 3, Username = "validator@demo.example", Fullname = "Vera Validator", RevenueOffices = new List<long> { 1, 2 } };
            using (var em = new EntityManager(MerchantCode))
            {
                // Before posting, the assessment is listed for Validation and not for Approval.
                Assert.Contains(em.GetAssessmentForValidation(validator, AssessmentValidationTranStatus.Validation).ToList(), x => x.TaxPayerReferenceNumber == payer);
                Assert.DoesNotContain(em.GetAssessmentForValidation(validator, AssessmentValidationTranStatus.Approval).ToList(), x => x.TaxPayerReferenceNumber == payer);

                var input = new AssessmentDisplayDetailsResponse
                {
                    AssessmentItem = new AssessmentDisplayView { AssessmentId = assessmentId },
                    IncomeSources = new List<AssessmentDisplayDetailsItemResponse> { new AssessmentDisplayDetailsItemResponse { IncomeTypeId = 1, Income = 6000000m, Comments = "Checked" } },
                    Status = true
                };
                // One income line of type 1 at 6,000,000 replaces the stored gross of 5,000,000,
                // and the delegate takes 10 percent of it, so TaxPayable becomes 600,000.
                var result = em.PostAssessmentDisplayDetailsForValidation(input, payer, AssessmentValidationTranStatus.Validation, validator, (income, year) => income * 0.1m);
                Assert.True(result.Status, result.StatusMessage);
                Assert.Equal(payer, result.ReferenceNumber);
            }

            // A new EntityManager reads the queues afresh after the post.
            using (var em = new EntityManager(MerchantCode))
            {
                Assert.DoesNotContain(em.GetAssessmentForValidation(validator, AssessmentValidationTranStatus.Validation).ToList(), x => x.TaxPayerReferenceNumber == payer);
                Assert.Contains(em.GetAssessmentForValidation(validator, AssessmentValidationTranStatus.Approval).ToList(), x => x.TaxPayerReferenceNumber == payer);
                // GetPendingNotification(4) must now list an approval notification with at least
                // one record.
                Assert.Contains(em.GetPendingNotification(4), x => x.NotificationType == TssNotificationTypeEnum.PayerAnnualReturnsApproval && x.RecordCount > 0);
            }

            using (var context = new CyveNoSuiteDataContext())
            {
                var assessment = context.Assessments.Single(x => x.AssessmentId == assessmentId);
                Assert.True(assessment.IsValidated);
                // Validation alone leaves IsApproved null; approval is a later step.
                Assert.Null(assessment.IsApproved);
                Assert.Equal(6000000m, assessment.GrossIncome);
                Assert.Equal(600000m, assessment.TaxPayable);
                // Exactly one AssessmentDetails row is recorded for the validating user 3.
                Assert.Single(context.AssessmentDetails.Where(x => x.AssessmentId == assessmentId && x.UserId == 3));
            }
        }
    }
}
