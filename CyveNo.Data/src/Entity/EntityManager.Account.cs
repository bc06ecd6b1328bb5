/*
 * Handles user sign-in, account activation, password change, reset and forgot-email requests, and
 * lookups of users and revenue offices. Every query is scoped to the current merchant through the
 * shared `_merchant` field, and all writes go through the shared `_context`. The activation-code
 * flows share one path: `GetUserActivation` checks that a code exists, belongs to this merchant,
 * and is unused, not invalidated and not expired. `CompleteActivation` then spends the code and
 * clears the user's pending flags in a single save. `ProcessForgotEmail` issues a new reset code
 * and marks the user as pending a reset, so `ValidateUserLogin` reports `PendingPasswordReset`
 * until `UserPasswordReset` spends that code.
 */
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
using CyveNo.Core;
using CyveNo.Core.Domain;
using CyveNo.Core.Domain.Dto;
using CyveNo.Core.Logging;
using CyveNo.Core.Security;

namespace CyveNo.Data.Entity
{
    public partial class EntityManager : DisposableObject
    {
        /// <summary>
        /// The checks run in a fixed order: unknown user, lockout, disabled, pending activation,
        /// password, forced change. A locked, disabled or pending account is therefore refused
        /// before the password is looked at, and its failed-attempt count does not move.
        /// </summary>
        public UserAuthStatus ValidateUserLogin(string username, string password)
        {
            var user = GetPlatformUser(username);
            if (user == null)
            {
                return UserAuthStatus.Failed;
            }

            // Nothing in this file clears `LockoutEnabled`, so a locked user gets `Locked` here
            // even with the right password.
            if (user.LockoutEnabled)
            {
                return UserAuthStatus.Locked;
            }

            if (!user.IsActive)
            {
                return UserAuthStatus.Disabled;
            }

            if (user.IsActivationRequired)
            {
                // `ProcessForgotEmail` sets the activation type to `PasswordReset`; any other
                // pending type is reported as a first activation.
                return user.ActivationTypeId == (int)UserActivationTypeEnum.PasswordReset
                    ? UserAuthStatus.PendingPasswordReset
                    : UserAuthStatus.PendingActivation;
            }

            if (!EncryptionHelper.CheckPassword(password, user.PasswordHash))
            {
                user.AccessFailedCount += 1;
                // Worked example with a `LoginLockoutInterval` of 3: the first two wrong passwords
                // give `Failed` with counts 1 and 2, the third sets the lock and returns `Locked`.
                if (user.AccessFailedCount >= CyveNoConfigs.LoginLockoutInterval)
                {
                    user.LockoutEnabled = true;
                    user.LockoutDate = DateTime.Now;
                }
                // The save is needed even on failure, so that the raised count and any lock
                // persist across requests.
                _context.SaveChanges();

                return user.LockoutEnabled ? UserAuthStatus.Locked : UserAuthStatus.Failed;
            }

            // The count is reset only once every earlier check has passed and the password
            // matches.
            user.AccessFailedCount = 0;
            // The reset count is saved, but `LastLoginDate` is left untouched because the login
            // does not complete until the password is changed.
            if (user.IsSetPassword)
            {
                // the password must be changed before the user can go on
                _context.SaveChanges();
                return UserAuthStatus.PasswordExpired;
            }

            user.LastLoginDate = DateTime.Now;
            _context.SaveChanges();

            return UserAuthStatus.Success;
        }

        public UserSettings GetUserSettings(long userId)
        {
            // Uses `UserQuery`, so merchant settings, revenue offices and relations are loaded
            // too. `SingleOrDefault` throws if more than one row matches.
            return UserQuery().SingleOrDefault(x => x.UserId == userId).MapToUserSettings();
        }

        public UserSettings GetUserSettings(string username)
        {
            // The username is matched trimmed and case-insensitively, and a blank name skips the
            // query.
            return GetPlatformUser(username).MapToUserSettings();
        }

        public bool IsUserExist(long userId)
        {
            return _context.PlatformUsers.Any(x => x.MerchantId == _merchant.MerchantId && x.UserId == userId);
        }

        public List<PlatformUser> GetUsers(List<long> userIds)
        {
            // The id list becomes an IN filter, so an empty list returns an empty result.
            return _context.PlatformUsers.Where(x => x.MerchantId == _merchant.MerchantId && userIds.Contains(x.UserId)).ToList();
        }

        /// <summary>
        /// Only reads the code and does not spend it. On an invalid code `Status` stays false and
        /// the message comes from `GetUserActivation`.
        /// </summary>
        public CyveNoResponse<UserSettings> VerifyActivationCode(string activationCode, UserActivationTypeEnum activationType)
        {
            var response = new CyveNoResponse<UserSettings>();

            var activation = GetUserActivation(activationCode, activationType, out var message);
            if (activation == null)
            {
                response.StatusMessage = message;
                return response;
            }

            var userRelation = activation.PlatformUserRelation;
            // The relation may not have a platform user yet, in which case the settings are mapped
            // from the relation itself.
            response.ResponseObject = userRelation.PlatformUser != null
                ? userRelation.PlatformUser.MapToUserSettings()
                : userRelation.MapToUserSettings();
            response.Status = true;
            response.StatusMessage = "Transaction Successful";
            return response;
        }

        /// <summary>
        /// On success the activation code is spent and the user can log in with `password`.
        /// Validation errors come back as a JSON list in `StatusMessage`, and other exceptions come
        /// back as their message.
        /// </summary>
        public CyveNoResponse ProcessAccountActivation(string activationCode, string password, UserActivationTypeEnum activationType, bool isSelfService)
        {
            var response = new CyveNoResponse();
            try
            {
                var activation = GetUserActivation(activationCode, activationType, out var message);
                if (activation == null)
                {
                    response.StatusMessage = message;
                    return response;
                }

                var userRelation = activation.PlatformUserRelation;
                var user = userRelation.PlatformUser;
                if (user == null)
                {
                    // A relation without a user is refused unless the call is self-service and its
                    // class type is "I" or "O".
                    if (!isSelfService || userRelation.ClassType.NotIn("I", "O"))
                    {
                        response.StatusMessage = "Unknown user information";
                        return response;
                    }

                    // a self-service payer or agent gets the user account on activation
                    user = userRelation.MapToPlatformUser(_context, activationType, password);
                    // Linking the new user to the relation before adding it lets the single save
                    // in `CompleteActivation` insert the user and link it.
                    userRelation.PlatformUser = user;
                    _context.PlatformUsers.Add(user);
                }
                else
                {
                    // Holding a valid code stands in for the old password, so no current-password
                    // check is made.
                    user.PasswordHash = EncryptionHelper.HashPassword(password);
                }

                CompleteActivation(user, activation);
                response.Status = true;
                response.StatusMessage = "Your account has been activated successfully. Kindly login to continue.";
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

        // The user has a password now and the activation code is spent.
        private void CompleteActivation(PlatformUser user, UserActivation activation)
        {
            // Clearing both flags lets the next login get past the pending and forced-change
            // checks in `ValidateUserLogin`.
            user.IsActivationRequired = false;
            user.IsSetPassword = false;
            user.AccessFailedCount = 0;

            // A used code is rejected by `GetUserActivation` from now on, so each code works once.
            activation.IsUsed = true;
            activation.UsedBy = user.Username;
            activation.UsedDate = DateTime.Now;

            // One save commits the password, the flags and the spent code together.
            _context.SaveChanges();
        }

        /// <summary>
        /// Requires the current password. Clearing `IsSetPassword` stops `ValidateUserLogin` from
        /// answering `PasswordExpired`. Neither the failed-attempt count nor the lockout is changed
        /// here.
        /// </summary>
        public CyveNoResponse UserPasswordChange(long userId, string currentPassword, string newPassword)
        {
            var response = new CyveNoResponse();
            try
            {
                var user = _context.IsPlatformUserExist(_merchant.MerchantId, userId);
                if (user == null)
                {
                    response.StatusMessage = "Unknown user information";
                    return response;
                }

                if (!EncryptionHelper.CheckPassword(currentPassword, user.PasswordHash))
                {
                    response.StatusMessage = "Current Password is incorrect";
                    return response;
                }

                user.PasswordHash = EncryptionHelper.HashPassword(newPassword);
                user.IsSetPassword = false;

                _context.SaveChanges();
                response.Status = true;
                response.StatusMessage = "Your password has been changed successfully. Kindly login with your new password.";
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

        public CyveNoResponse UserPasswordReset(long userId, string newPassword, string activationCode)
        {
            var response = new CyveNoResponse();
            try
            {
                var activation = GetUserActivation(activationCode, UserActivationTypeEnum.PasswordReset, out var message);
                if (activation == null)
                {
                    response.StatusMessage = message;
                    return response;
                }

                var user = activation.PlatformUserRelation.PlatformUser;
                // A code that belongs to another user gets the same message as a missing user.
                if (user == null || user.UserId != userId)
                {
                    response.StatusMessage = "Unknown user information";
                    return response;
                }

                user.PasswordHash = EncryptionHelper.HashPassword(newPassword);
                CompleteActivation(user, activation);
                response.Status = true;
                response.StatusMessage = "Your password has been reset successfully. Kindly login with your new password.";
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

        /// <summary>
        /// On success `ResponseObject` carries the user's full name as the name and the new code as
        /// the value. This method sends no mail itself.
        /// </summary>
        public CyveNoResponse<NameValue> ProcessForgotEmail(string emailAddress)
        {
            var response = new CyveNoResponse<NameValue>();
            try
            {
                // A null address throws here, and the general catch turns the exception into the
                // message.
                var email = emailAddress.Trim().ToLower();
                var user = _context.PlatformUsers.Include(x => x.PlatformUserRelations)
                    .FirstOrDefault(x => x.MerchantId == _merchant.MerchantId && x.Email != null && x.Email.ToLower() == email);
                if (user == null)
                {
                    response.StatusMessage = $"Email address [{emailAddress}] is not registered.";
                    return response;
                }

                // Only `IsActive` is checked, so a locked but active user can still receive a
                // code.
                if (!user.IsActive)
                {
                    response.StatusMessage = "User Account has been disabled. Kindly contact your administrator";
                    return response;
                }

                // an earlier reset link stops working once a new one is sent
                var userRelationIds = user.PlatformUserRelations.Select(x => x.UserRelationId).ToList();
                // Only the user's reset codes that are neither used nor invalidated are
                // invalidated; other activation types are left alone.
                var openActivations = _context.UserActivations.Where(x => userRelationIds.Contains(x.UserRelationId)
                    && x.ActivationTypeId == (int)UserActivationTypeEnum.PasswordReset && !x.IsUsed && !x.IsInvalidated).ToList();
                foreach (var openActivation in openActivations)
                {
                    openActivation.IsInvalidated = true;
                }

                // The code is generated from the merchant code.
                var activationCode = CyveNoCoreHelper.GenerateActivationReferenceNumber(_merchantCode);
                var relation = user.MapToPlatformUserRelation(activationCode, UserActivationTypeEnum.PasswordReset);
                user.PlatformUserRelations.Add(relation);
                // From here until the reset completes, `ValidateUserLogin` returns
                // `PendingPasswordReset`, even for the old password.
                user.IsActivationRequired = true;
                user.ActivationTypeId = (int)UserActivationTypeEnum.PasswordReset;

                // The invalidations, the new relation and the user flags are saved together.
                _context.SaveChanges();
                response.Status = true;
                response.StatusMessage = "Transaction Successful";
                response.ResponseObject = new NameValue(user.UserFullname, activationCode);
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

        public List<NameValue<long>> GetRevenueOffice(List<long> revenueOffices)
        {
            // A null list is treated as empty, which matches no office. Unlike the lookup below,
            // the result is not ordered.
            revenueOffices = revenueOffices ?? new List<long>();
            return _context.RevenueOffices
                .Where(x => x.MerchantId == _merchant.MerchantId && revenueOffices.Contains(x.RevenueOfficeId))
                .Select(x => new NameValue<long>
                {
                    Name = x.RevenueOfficeName,
                    Value = x.RevenueOfficeId
                }).ToList();
        }

        public List<NameValue<long>> GetRevenueOfficeLookup()
        {
            return _context.RevenueOffices
                .Where(x => x.MerchantId == _merchant.MerchantId)
                .OrderBy(x => x.RevenueOfficeName)
                .Select(x => new NameValue<long>
                {
                    Name = x.RevenueOfficeName,
                    Value = x.RevenueOfficeId
                }).ToList();
        }

        private RevenueOffice GetRevenueOffice(long? revenueOfficeId)
        {
            // This private overload is picked by the nullable argument, and throws if more than
            // one office matches.
            return _context.RevenueOffices.SingleOrDefault(x => x.MerchantId == _merchant.MerchantId && x.RevenueOfficeId == revenueOfficeId);
        }

        public MailSettingsDto GetMerchantMailSettingsDto()
        {
            // Returns null when the merchant has no mail settings row, and throws if there is more
            // than one.
            return _context.MerchantMailSettings.Include(x => x.Merchant.MerchantSetting)
                .SingleOrDefault(x => x.MerchantId == _merchant.MerchantId)?
                .MapToMailSettingsDto();
        }

        /// <summary>
        /// The common base for merchant-scoped user reads, with the related data eager-loaded.
        /// </summary>
        private IQueryable<PlatformUser> UserQuery()
        {
            return _context.PlatformUsers
                .Include(x => x.Merchant.MerchantSetting)
                .Include(x => x.PlatformUserRevenueOffices)
                .Include(x => x.PlatformUserRelations)
                .Where(x => x.MerchantId == _merchant.MerchantId);
        }

        private PlatformUser GetPlatformUser(string username)
        {
            if (string.IsNullOrWhiteSpace(username))
                return null;

            // For example, " Admin " becomes "admin" and matches a stored "ADMIN".
            var name = username.Trim().ToLower();
            return UserQuery().FirstOrDefault(x => x.Username != null && x.Username.ToLower() == name);
        }

        private UserActivation GetUserActivation(string activationCode, UserActivationTypeEnum activationType, out string message)
        {
            // The default message covers a blank code, an unknown code and a code from another
            // merchant alike, so callers cannot tell these cases apart.
            message = "Invalid activation code. Kindly check the link and try again";
            if (string.IsNullOrWhiteSpace(activationCode))
                return null;

            var activation = _context.UserActivations
                .Include(x => x.PlatformUserRelation.PlatformUser)
                .FirstOrDefault(x => x.ActivationCode == activationCode && x.ActivationTypeId == (int)activationType);
            var userRelation = activation?.PlatformUserRelation;
            // The owning merchant is taken from the user if there is one, otherwise from the tax
            // payer, otherwise from the tax agent.
            var merchantId = userRelation?.PlatformUser?.MerchantId ?? userRelation?.TaxPayer?.MerchantId ?? userRelation?.TaxAgent?.MerchantId;
            if (activation == null || merchantId != _merchant.MerchantId)
                return null;

            if (activation.IsUsed)
            {
                message = "This activation code has already been used.";
                return null;
            }

            if (activation.IsInvalidated)
            {
                message = "This activation code is no longer valid. Kindly request a new one.";
                return null;
            }

            // A code expires once `ExpiryDate` is earlier than the current local time; the message
            // quotes the configured validity in days.
            if (activation.ExpiryDate < DateTime.Now)
            {
                message = $"This activation code has expired. It is valid for {CyveNoConfigs.ActivationExpiryPeriodInDays} day(s) only. Kindly request a new one.";
                return null;
            }

            // Callers test the returned activation for null; the message is cleared only on
            // success.
            message = null;
            return activation;
        }
    }
}
