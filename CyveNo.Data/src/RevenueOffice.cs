/*
 * Describes one revenue office of a merchant, with its code, name, address, phone and email, and
 * gathers the assessments, users, tax agents, certificates and tax payers attached to it.
 */
using System.Collections.Generic;

namespace CyveNo.Data
{
    public partial class RevenueOffice
    {
        /// <summary>
        /// Starts all five collections empty; the single Merchant reference is left null until
        /// assigned.
        /// </summary>
        public RevenueOffice()
        {
            this.Assessments = new HashSet<Assessment>();
            this.PlatformUserRevenueOffices = new HashSet<PlatformUserRevenueOffice>();
            this.TaxAgents = new HashSet<TaxAgent>();
            this.TaxCertificates = new HashSet<TaxCertificate>();
            this.TaxPayers = new HashSet<TaxPayer>();
        }

        public long RevenueOfficeId { get; set; }
        public string RevenueOfficeCode { get; set; }
        public string RevenueOfficeName { get; set; }
        public string RevenueOfficeAddress { get; set; }
        public string RevenueOfficeTelephone { get; set; }
        public string RevenueOfficeEmailAddress { get; set; }
        /// <summary>
        /// MerchantId defaults to 0 and is stored apart from the Merchant reference, so setting one
        /// leaves the other unchanged.
        /// </summary>
        public int MerchantId { get; set; }

        public virtual ICollection<Assessment> Assessments { get; set; }
        public virtual Merchant Merchant { get; set; }
        public virtual ICollection<PlatformUserRevenueOffice> PlatformUserRevenueOffices { get; set; }
        public virtual ICollection<TaxAgent> TaxAgents { get; set; }
        public virtual ICollection<TaxCertificate> TaxCertificates { get; set; }
        public virtual ICollection<TaxPayer> TaxPayers { get; set; }
    }
}
