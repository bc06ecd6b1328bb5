/*
 * Income source classifications named by the PAYE paths, as stored in IncomeSourceClassifyId (ids of
 * IncomeSourceClassifications, numbered as IncomeSourceClassificationType: 1 Business, 2 Employment, as the
 * assessment, TCC and high-net-worth code reads them): Paye is employment (2), the classification of the
 * assessments made from employer returns. PaySimplification is the classification whose new assessment replaces
 * the payer's earlier one for the year (2, as the assessment entry of EntityManager.4 treats it).
 */
namespace CyveNo.Core.Domain
{
    public enum IncomeSourceClassificationEnum
    {
        Paye = IncomeSourceClassificationType.Employment,
        PaySimplification = IncomeSourceClassificationType.Employment,
    }
}
