/*
 * Defines a line item of a taxpayer returns type, optionally owned by a merchant. The employment,
 * income-with-deduction, life assurance and non-taxable income detail tables point at it through
 * ReturnsItemId.
 */
namespace CyveNo.Data
{
    using System;
    using System.Collections.Generic;
    
public class TaxPayerReturnsItem
    {
        public TaxPayerReturnsItem()
        {
            this.PayerReturnsEmploymentItemDetails = new HashSet<PayerReturnsEmploymentItemDetail>();
            this.PayerReturnsIncomeWithDeductionItems = new HashSet<PayerReturnsIncomeWithDeductionItem>();
            this.PayerReturnsLifeAssuranceItemDetails = new HashSet<PayerReturnsLifeAssuranceItemDetail>();
            this.PayerReturnsNonTaxableIncomeItems = new HashSet<PayerReturnsNonTaxableIncomeItem>();
        }
    
        public int ReturnsItemId { get; set; }
        public int ReturnsTypeId { get; set; }
        public string ReturnsItemName { get; set; }
        public bool IsActive { get; set; }
        public string CreatedBy { get; set; }
        public System.DateTime CreatedDate { get; set; }
        public bool IsSystemDefined { get; set; }
        /// <summary>
        /// Nullable, so an item need not belong to a merchant; Merchant stays null whenever
        /// MerchantId is null.
        /// </summary>
        public Nullable<int> MerchantId { get; set; }
    
        /// <summary>
        /// Each of these four detail tables has a composite key that includes ReturnsItemId, so
        /// this item appears at most once per employment item, assessment or life assurance item.
        /// </summary>
        public virtual ICollection<PayerReturnsEmploymentItemDetail> PayerReturnsEmploymentItemDetails { get; set; }
        public virtual ICollection<PayerReturnsIncomeWithDeductionItem> PayerReturnsIncomeWithDeductionItems { get; set; }
        public virtual ICollection<PayerReturnsLifeAssuranceItemDetail> PayerReturnsLifeAssuranceItemDetails { get; set; }
        public virtual ICollection<PayerReturnsNonTaxableIncomeItem> PayerReturnsNonTaxableIncomeItems { get; set; }
        public virtual Merchant Merchant { get; set; }
        public virtual TaxPayerReturnsType TaxPayerReturnsType { get; set; }
    }
}
