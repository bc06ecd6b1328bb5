/*
 * Groups TaxPayerReturnsItem rows through their ReturnsTypeId foreign key, and the collection
 * starts empty for new types. RetrurnsTypeClass is a plain int column.
 */
namespace CyveNo.Data
{
    using System.Collections.Generic;
    
    public class TaxPayerReturnsType
    {
        public TaxPayerReturnsType()
        {
            this.TaxPayerReturnsItems = new HashSet<TaxPayerReturnsItem>();
        }
    
        public int ReturnsTypeId { get; set; }
        public string ReturnsTypeName { get; set; }
        public int RetrurnsTypeClass { get; set; }
    
        public virtual ICollection<TaxPayerReturnsItem> TaxPayerReturnsItems { get; set; }
    }
}
