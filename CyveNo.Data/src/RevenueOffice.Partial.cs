/*
 * Links a RevenueOffice to one TaxPayerOffice through a virtual navigation property.
 */
namespace CyveNo.Data
{
    public partial class RevenueOffice
    {
        public virtual TaxPayerOffice TaxPayerOffices { get; set; }
    }
}
