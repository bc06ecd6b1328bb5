/*
 * Lookup row for a taxpayer type with no navigations; EF takes TaxPayerTypeId as its key by
 * convention.
 */
namespace CyveNo.Data
{
    public class TaxPayerType
    {
        public int TaxPayerTypeId { get; set; }
        public string TaxPayerTypeCode { get; set; }
        public string TaxPayerTypeName { get; set; }
        public string TaxPayerIncomeSource { get; set; }
    }
}
