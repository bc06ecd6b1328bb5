/*
 * Two certificate approval kinds: Application is 1 and Reversal is 2.
 */
namespace CyveNo.Core.Domain
{
    public enum TccApprovalTypeEnum
    {
        Application = 1,
        Reversal = 2,
        Demand = Application,
        Maker = Application,
        Checker = Reversal,

    }
}
