/*
 * One line of the per-band breakdown the tax calculator returns: the band, its rate in percent,
 * the income taxed in it and the tax on that income.
 */
namespace CyveNo.Core.Domain.Dto
{
    public class TaxBandDetailDto
    {
        public string Band { get; set; }
        public decimal Rate { get; set; }
        public decimal TaxableAmount { get; set; }
        public decimal Tax { get; set; }
    }
}
