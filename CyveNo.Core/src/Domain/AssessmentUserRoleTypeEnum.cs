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

        /// <summary>
        /// Each name below reuses one of the four values above. Authorizer1 is Checker (3) and
        /// Authorizer2 is Authorizer (4), so the numeric suffixes do not match the values.
        /// </summary>
        Individual = SelfService,
        Applicant = SelfService,
        Preparer = Maker,
        System = Maker,
        TaxStaff = Maker,
        TaxOfficer = Maker,
        Validator = Checker,
        Authorizer1 = Checker,
        LateFiling = Checker,
        Reviewer = Authorizer,
        Approver = Authorizer,
        Authorizer2 = Authorizer,
        DormantLateFiling = Authorizer,
    }
}
