/*
 * Gets a real DbEntityValidationException from EF6 without a database and checks that GalriNo's
 * Humanize turns it into one name and message pair per failing property.
 */
using System.ComponentModel.DataAnnotations;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Validation;
using System.Data.SqlClient;
using System.Linq;
using GalriNo.EntityFramework.Extensions;
using Xunit;

namespace CyveNo.Tests.GalriNo
{
    public class EntityFrameworkTests
    {
        public class Payer
        {
            public int Id { get; set; }
            [Required] public string Utin { get; set; }
            [StringLength(3)] public string Title { get; set; }
        }

        private class PayerContext : DbContext
        {
            /// <summary>
            /// Turning off the initializer keeps EF from creating or checking a database for this
            /// context.
            /// </summary>
            static PayerContext() => Database.SetInitializer<PayerContext>(null);

            /// <summary>
            /// The connection is never opened: SaveChanges validates the entities first and throws
            /// before touching it.
            /// </summary>
            public PayerContext(DbCompiledModel model) : base(new SqlConnection("Data Source=unused"), model, true)
            {
            }
        }

        [Fact]
        public void Humanize_lists_each_validation_error_as_property_and_message()
        {
            var builder = new DbModelBuilder();
            builder.Entity<Payer>();
            var model = builder.Build(new DbProviderInfo("System.Data.SqlClient", "2008")).Compile();

            DbEntityValidationException error;
            using (var context = new PayerContext(model))
            {
                // Utin is missing although Required, and Title has five characters against a limit
                // of 3, so two errors arise.
                context.Set<Payer>().Add(new Payer { Title = "Chief" });
                error = Assert.Throws<DbEntityValidationException>(() => context.SaveChanges());
            }

            var errors = error.Humanize().OrderBy(e => e.Name).ToList();

            Assert.Equal(new[] { "Title", "Utin" }, errors.Select(e => e.Name));
            // Each message names the property it is about.
            Assert.All(errors, e => Assert.Contains(e.Name, e.Value));
        }
    }
}
