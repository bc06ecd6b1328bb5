/*
 * Account actions numbered 1 to 3; Unlock shares AccountUnlock's value, 3.
 */
namespace CyveNo.Core.Domain.Dto
{
    public enum UserAccountAction
    {
        Activate = 1,
        Deactivate,
        AccountUnlock,
        Unlock = AccountUnlock
    }
}
