/*
 * Income source classifications named by the PAYE paths, as stored in IncomeSourceClassifyId (ids of
 * IncomeSourceClassifications, as IncomeSourceClassifyId numbers them): Paye is employment (1, Employed).
 * PaySimplification is the classification whose new assessment replaces the payer's earlier one for the year
 * (2, as the assessment entry of EntityManager.4 treats it).
 */
namespace CyveNo.Core.Domain
{
    public enum IncomeSourceClassificationEnum
    {
        Paye = IncomeSourceClassifyId.Employed,
        PaySimplification = IncomeSourceClassifyId.SelfEmployed,
    }
}
