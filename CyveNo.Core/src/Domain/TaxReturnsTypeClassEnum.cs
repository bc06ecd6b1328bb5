/*
 * Two return item classes: Income is 1 and Deductions is 2.
 */
namespace CyveNo.Core.Domain
{
    public enum TaxReturnsTypeClassEnum
    {
        Income = 1,
        Deductions = 2,
    }
}
