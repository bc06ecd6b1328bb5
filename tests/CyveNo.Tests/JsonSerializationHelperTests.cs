/*
 * Checks that JsonSerializationHelper writes enough type information into the JSON for
 * DeserializeWithType to rebuild, from the text alone, an object of the same runtime type with
 * equal string, decimal and local date values.
 */
using System;
using GalriNo.Json;
using Xunit;

namespace CyveNo.Tests
{
    public class JsonSerializationHelperTests
    {
        public class Sample
        {
            public string Name { get; set; }
            public decimal Amount { get; set; }
            public DateTime Date { get; set; }
        }

        [Fact]
        public void SerializeWithType_round_trip_keeps_type_and_values()
        {
            var sample = new Sample { Name = "Ade", Amount = 1250.75m, Date = new DateTime(2024, 3, 1, 10, 0, 0, DateTimeKind.Local) };

            var text = JsonSerializationHelper.SerializeWithType(sample);
            var back = JsonSerializationHelper.DeserializeWithType(text);

            // IsType demands exactly the Sample type, not just any object.
            var typed = Assert.IsType<Sample>(back);
            Assert.Equal("Ade", typed.Name);
            Assert.Equal(1250.75m, typed.Amount);
            Assert.Equal(sample.Date, typed.Date);
        }
    }
}
