/*
 * Six payer kinds numbered 1 to 6, with Notax as 3.
 */
namespace CyveNo.Core.Domain
{
    public enum PayerType
    {
        Employed = 1,
        SelfEmployed = 2,
        Notax = 3,
        Employee = Employed,
        Self = 4,
        Corporate = 5,
        Individual = 6
    }
}
