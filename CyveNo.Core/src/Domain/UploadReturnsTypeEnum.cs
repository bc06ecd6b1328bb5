/*
 * Kinds of uploaded returns, numbered 1 to 3, so the default value 0 matches no member.
 */
namespace CyveNo.Core.Domain
{
    public enum UploadReturnsTypeEnum
    {
        AnnualReturns = 1,
        MonthlyReturns,
        AdditionalReturns
    }
}
