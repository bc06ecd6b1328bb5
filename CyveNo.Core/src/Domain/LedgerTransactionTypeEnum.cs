/*
 * Ledger transaction kinds, as stored in LedgerTransTypeId (ids of LedgerTransTypes: 3 Reversal).
 */
namespace CyveNo.Core.Domain
{
    public enum LedgerTransactionTypeEnum
    {
        Reversal = 3,
    }
}
