/*
 * Sign-in outcomes in which only Success is 0, so an unset value reads as Success. The second
 * block aliases the first; for example, Locked equals AccountLocked (2).
 */
namespace CyveNo.Core.Domain
{
    public enum UserAuthStatus
    {
        Success = 0,
        InvalidCredentials,
        AccountLocked,
        UserInactive,
        ResetPassword,
        InvalidMerchantCode,
        PasswordResetActivationRequired,
        NewAccountActivationRequired,
        Failed = InvalidCredentials,
        Locked = AccountLocked,
        Disabled = UserInactive,
        PasswordExpired = ResetPassword,
        PendingPasswordReset = PasswordResetActivationRequired,
        PendingActivation = NewAccountActivationRequired
    }
}
