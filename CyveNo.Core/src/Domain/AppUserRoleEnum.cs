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

        PreApprover = Maker,
        FAO = Maker,
        Validation = Checker,
        PlatformOfficer = Checker,
        PostingOfficer = Checker,
        Supervisor = Checker,
        Approval = Authorizer,
        PlatformAdmin = Authorizer,
        Approver = Authorizer,
        CBN = Authorizer,
    }
}
