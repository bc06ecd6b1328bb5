/*
 * Outcome codes of the tax clearance validation and taxpayer look-up answers (CyveNoResponse.Code).
 */
namespace CyveNo.Core.Domain
{
    public enum ResponseCodes
    {
        SuccessfulResult = 1,
        TaxpayerOkForProcessing = 2,
        TaxpayerWithErrors = 3,
        TaxpayerNotFound = 4,
        NoReturns = 5
    }
}
