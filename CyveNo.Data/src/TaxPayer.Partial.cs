/*
 * Adds read-only aliases of PayerName, PhoneNo and Email to TaxPayer, under other names. It also
 * adds further settable payer fields.
 */
using System;

namespace CyveNo.Data
{
    public partial class TaxPayer
    {
        public string TaxPayerName => PayerName;
        public string PhoneNumber => PhoneNo;
        public string EmailAddress => Email;

        public string ConfirmingInfoAtTaxOffices { get; set; }
        public string TaxAccountNumber { get; set; }
        public Nullable<int> TaxPayerType { get; set; }
        public Nullable<int> IndustrialSectorId { get; set; }
    }
}
