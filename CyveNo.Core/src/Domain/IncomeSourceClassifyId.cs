/*
 * Seven income source ids numbered 1 to 7, with DualJob last at 7.
 */
namespace CyveNo.Core.Domain
{
    public enum IncomeSourceClassifyId
    {
        Employed = 1,
        SelfEmployed = 2,
        Pensioner = 3,
        Student = 4,
        NotResident = 5,
        Unemployed = 6,
        DualJob = 7,
    }
}
