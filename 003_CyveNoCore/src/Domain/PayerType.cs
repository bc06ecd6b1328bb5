/*
 * Three payer kinds numbered 1 to 3, with Notax as 3.
 */
namespace CyveNo.Core.Domain
{
    public enum PayerType
    {
        Employed = 1,
        SelfEmployed = 2,
        Notax = 3
    }
}
