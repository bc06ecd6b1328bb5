/*
 * Holds one taxpayer's photograph and signature as strings. Its key, TaxPayerReferenceNumber, is
 * also its required link to TaxPayer.
 */
namespace CyveNo.Data
{
    public class TaxPayerBiometric
    {
        public string TaxPayerReferenceNumber { get; set; }
        public string Photograph { get; set; }
        public string Signature { get; set; }
    
        public virtual TaxPayer TaxPayer { get; set; }
    }
}
