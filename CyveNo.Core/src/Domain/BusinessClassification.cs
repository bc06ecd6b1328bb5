/*
 * Business type classes, as stored in BusinessClassId (ids of BusinessTypeClasses: 1 Income Source).
 */
namespace CyveNo.Core.Domain
{
    public enum BusinessClassification
    {
        IncomeSource = 1,
    }
}
