/*
 * Activation reasons 1 to 3; NormalUser and OnActivateEmail both equal NewAccount (1).
 */
namespace CyveNo.Core.Domain
{
    public enum UserActivationTypeEnum
    {
        NewAccount = 1,
        PasswordReset,
        AccountSuspension,
        NormalUser = NewAccount,
        OnActivateEmail = NewAccount
    }
}
