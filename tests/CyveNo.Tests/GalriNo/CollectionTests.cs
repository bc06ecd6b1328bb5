/*
 * Exercises GalriNo extensions on in-memory data: Batch chunking, WhereIf conditional filtering on
 * an IQueryable, and Duplicates with ToDelimitedString.
 */
using System.Collections.Generic;
using System.Linq;
using GalriNo.Collections.Extensions;
using GalriNo.Linq.Extensions;
using Xunit;

namespace CyveNo.Tests.GalriNo
{
    public class CollectionTests
    {
        private class Payer
        {
            public string Utin { get; set; }
            public bool IsActive { get; set; }
        }

        [Fact]
        public void Batch_splits_into_consecutive_chunks_with_a_shorter_last_one()
        {
            // Seven items in chunks of 3 give sizes 3, 3 and 1, the last holding only 7; an empty
            // input gives no chunks at all, not one empty chunk.
            var batches = Enumerable.Range(1, 7).Batch(3).Select(b => b.ToList()).ToList();

            Assert.Equal(new[] { 3, 3, 1 }, batches.Select(b => b.Count));
            Assert.Equal(new[] { 7 }, batches[2]);
            Assert.Empty(new int[0].Batch(3));
        }

        [Fact]
        public void WhereIf_filters_only_when_the_condition_holds_and_stays_a_query()
        {
            var payers = new List<Payer>
            {
                new Payer { Utin = "1001", IsActive = true },
                new Payer { Utin = null, IsActive = true },
                new Payer { Utin = "1003", IsActive = false }
            }.AsQueryable();

            // The true condition adds the Utin filter and the false one adds nothing, so the payer
            // without a Utin drops out while the inactive one stays.
            var filtered = payers.WhereIf(true, p => p.Utin != null).WhereIf(false, p => p.IsActive);
            var unfiltered = payers.WhereIf(false, p => p.Utin != null);

            Assert.Equal(new[] { "1001", "1003" }, filtered.Select(p => p.Utin));
            Assert.Equal(3, unfiltered.Count());
            // The result's expression tree contains a Where call, so WhereIf composes onto the
            // query rather than running it in memory.
            Assert.Contains("Where", filtered.Expression.ToString());
        }

        [Fact]
        public void Duplicates_returns_every_item_whose_key_repeats()
        {
            var staffIds = new[] { "A1", "B2", "A1", "C3" };

            // Both A1 entries come back, not one per key, joined with commas.
            Assert.Equal("A1,A1", staffIds.Duplicates(x => x).ToDelimitedString(x => x));
        }
    }
}
