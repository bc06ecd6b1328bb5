/*
 * Makes Newtonsoft's ISO date converter handle only DateTime and DateTime?, passing each date
 * through Clock.Normalize both when it is read and before it is written.
 */
using System;
using GalriNo.Timing;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace GalriNo.Json
{
    public class MiDateTimeConverter : IsoDateTimeConverter
    {
        public override bool CanConvert(Type objectType)
        {
            if (objectType == typeof(DateTime) || objectType == typeof(DateTime?))
                return true;
            return false;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A null token or any result that is not a DateTime makes the as-cast yield an empty
            // DateTime?, so null is returned.
            var d = base.ReadJson(reader, objectType, existingValue, serializer) as DateTime?;
            if (d.HasValue)
            {
                return Clock.Normalize(d.Value);
            }
            return null;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var dt = value as DateTime?;
            // Values that are not a DateTime, such as null, reach the base writer unchanged.
            base.WriteJson(writer, dt.HasValue ? Clock.Normalize(dt.Value) : value, serializer);
        }
    }
}
