/*
 * Describes a signatory that tax certificates reference through SignatoryId. Each signatory
 * belongs to one merchant, and the model itself places no limit on how many can have IsActive set.
 */
namespace CyveNo.Data
{
    using System.Collections.Generic;
    
public class TaxCertificateSignatory
    {
        public TaxCertificateSignatory()
        {
            this.TaxCertificates = new HashSet<TaxCertificate>();
        }
    
        public int SignatoryId { get; set; }
        public string SignatoryName { get; set; }
        public string SignatoryCaption { get; set; }
        public string SignatureUrl { get; set; }
        public int MerchantId { get; set; }
        public bool IsActive { get; set; }
    
        public virtual Merchant Merchant { get; set; }
        public virtual ICollection<TaxCertificate> TaxCertificates { get; set; }
    }
}
