/*
 * Lists three user roles, numbered from zero, unlike most enums here.
 */
namespace CyveNo.Core.Domain
{
    public enum AppUserRoleEnum
    {
        Maker = 0,
        Checker = 1,
        Authorizer = 2,
    }
}
