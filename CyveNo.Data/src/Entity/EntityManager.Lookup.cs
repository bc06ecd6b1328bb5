/*
 * Builds the lookup lists used by a tax-payer returns form. Each query is registered as a
 * Z.EntityFramework.Plus Future, so no SQL runs while the queries are built. When the first result
 * is resolved, all pending futures on the context go to the database together in one batch. The
 * four return-item lists share one filter: active rows that are system-defined or belong to the
 * current merchant. Only the returns type id differs between them.
 */
using System.Collections.Generic;
using System.Linq;
using Z.EntityFramework.Plus;
using CyveNo.Core.Domain;

namespace CyveNo.Data.Entity
{
    public partial class EntityManager
    {
        public GenericLookUps GetTaxPayerReturnsItems()
        {
            // The predicate repeats in each item query, so a change to the merchant-or-system rule
            // must be made in all four.
            var employmentIncomes = _context.TaxPayerReturnsItems.Where(x => (x.MerchantId == _merchant.MerchantId || x.IsSystemDefined) && x.IsActive && x.ReturnsTypeId == 2).Select(x => new TaxReturnsIncomeAmountViewModel
            {
                ReturnsName = x.ReturnsItemName,
                ReturnsId = x.ReturnsItemId,
                ReturnsTypeId = x.ReturnsTypeId

            }).Future();
            // The relabel sits inside the projection, so it is translated into the SQL. It matches
            // only the exact name "Pension Received"; every other name passes through unchanged.
            var nonTaxableIncomes = _context.TaxPayerReturnsItems.Where(x => (x.MerchantId == _merchant.MerchantId || x.IsSystemDefined) && x.IsActive && x.ReturnsTypeId == 3).Select(x => new TaxReturnsIncomeAmountViewModel
            {
                ReturnsName = x.ReturnsItemName == "Pension Received" ? "Pension Received in the year after Retirement" : x.ReturnsItemName,
                ReturnsId = x.ReturnsItemId,
                ReturnsTypeId = x.ReturnsTypeId,
            }).Future();
            // Projects to the tax-deducted view model instead of the amount model the other item
            // queries use.
            var incomeWithDuction = _context.TaxPayerReturnsItems.Where(x => (x.MerchantId == _merchant.MerchantId || x.IsSystemDefined) && x.IsActive && x.ReturnsTypeId == 4)
                .Select(x => new TaxReturnsIncomeTaxDeductedViewModel
                {
                    ReturnsName = x.ReturnsItemName,
                    ReturnsId = x.ReturnsItemId,
                    ReturnsTypeId = x.ReturnsTypeId,

                }).Future();
            var lifeAssurance = _context.TaxPayerReturnsItems.Where(x => (x.MerchantId == _merchant.MerchantId || x.IsSystemDefined) && x.IsActive && x.ReturnsTypeId == 5).Select(x => new TaxReturnsIncomeAmountViewModel
            {
                ReturnsName = x.ReturnsItemName,
                ReturnsId = x.ReturnsItemId,
                ReturnsTypeId = x.ReturnsTypeId
            }).Future();
            // These generic lookups are also deferred, so they join the same batch as the item
            // queries.
            var natureOfDisability = _context.GetGenericLookupItems(GenericLookupTypeEnum.NatureOfDisability).Future();
            var specialEquipment = _context.GetGenericLookupItems(GenericLookupTypeEnum.SpecialEquipment).Future();
            var relativeDependencyNature = _context.GetGenericLookupItems(GenericLookupTypeEnum.RelativeDependencyNature).Future();
            // Resolving employment incomes executes the whole batch of seven futures, and the
            // later ToList calls read results already fetched. Business income is not queried and
            // is always an empty list.
            return new GenericLookUps
            {
                EmploymentIncome = employmentIncomes.ToList(),
                NonTaxableIncome = nonTaxableIncomes.ToList(),
                IncomeWithDeduction = incomeWithDuction.ToList(),
                BusinessIncome =  new List<TaxReturnsBusinessIncomeViewModel>(),
                RelativeDependencyNature = relativeDependencyNature.ToList(),
                NatureOfDisability = natureOfDisability.ToList(),
                SpecialEquipment = specialEquipment.ToList(),
                LifeAssurance = lifeAssurance.ToList()

            };
        }
    }
}
