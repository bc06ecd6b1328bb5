/*
 * Five module codes. AgentAnnualReturnsValidation is 5, apart from AgentAnnualReturnsApproval at
 * 1.
 */
namespace CyveNo.Core.Domain
{
    public enum TransactionModulesEnum
    {
        AgentAnnualReturnsApproval = 1,
        TccApproval = 2,
        PayerAnnualReturnsValidation = 3,
        PayerAnnualReturnsApproval = 4,

        AgentAnnualReturnsValidation =5
    }
}
