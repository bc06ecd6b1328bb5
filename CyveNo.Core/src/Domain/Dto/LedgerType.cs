/*
 * Ledger entry kinds; Debit equals Assessment (1) and Credit equals Payment (2).
 */
namespace CyveNo.Core.Domain.Dto
{
    public enum LedgerType
    {
        Assessment = 1,
        Payment,
        Debit = Assessment,
        Credit = Payment
    }
}
