/*
 * Adds SelfService as 1, so Maker is 2, unlike 0 in AppUserRoleEnum.
 */
namespace CyveNo.Core.Domain
{
    public enum AssessmentUserRoleTypeEnum
    {
        SelfService = 1,
        Maker = 2,
        Checker = 3,
        Authorizer = 4,
    }
}
