using System.Data.Entity;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CyveNo.Data
{
    public partial class CyveNoSuiteDataContext
    {
        // PaymentNormalisation.AmountRemaining is a computed column of the database (Amount - AmountUsed): the
        // in-memory database doesn't compute it, so it is set here on every payment that is written.
        private void SetComputedColumns()
        {
            foreach (var entry in ChangeTracker.Entries<PaymentNormalisation>()
                         .Where(x => x.State == EntityState.Added || x.State == EntityState.Modified))
            {
                entry.Entity.AmountRemaining = entry.Entity.Amount - entry.Entity.AmountUsed;
            }

            // Assessment.NetPayable likewise (TaxPaid + TaxCredit - TaxPayable: below zero while tax is owed).
            foreach (var entry in ChangeTracker.Entries<Assessment>()
                         .Where(x => x.State == EntityState.Added || x.State == EntityState.Modified))
            {
                entry.Entity.NetPayable = entry.Entity.TaxPaid + entry.Entity.TaxCredit - entry.Entity.TaxPayable;
            }

            // So is an employee return's NetTax (TaxDeducted - TaxPayable), which its Remark reads.
            foreach (var entry in ChangeTracker.Entries<EmployeeAnnualReturn>().Where(x => x.State == EntityState.Added))
                entry.Entity.NetTax = entry.Entity.TaxDeducted - entry.Entity.TaxPayable;
            foreach (var entry in ChangeTracker.Entries<EmployeeMonthlyReturn>().Where(x => x.State == EntityState.Added))
                entry.Entity.NetTax = entry.Entity.TaxDeducted - entry.Entity.TaxPayable;
        }

        public override int SaveChanges()
        {
            SetComputedColumns();
            return base.SaveChanges();
        }

        public override Task<int> SaveChangesAsync(CancellationToken cancellationToken)
        {
            SetComputedColumns();
            return base.SaveChangesAsync(cancellationToken);
        }
    }
}
