// Stand-in for DevExtreme.AspNet.Data.Helpers: reads the load options from the query keys the DevExtreme
// client sends: skip, take, requireTotalCount, sort (JSON [{selector,desc}]) and filter (JSON array).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DevExtreme.AspNet.Data.Helpers
{
    public static class DataSourceLoadOptionsParser
    {
        /// <summary>
        /// Only skip, take, requireTotalCount, sort and filter are read here; the library's parser
        /// also reads further keys, such as group, totalSummary and select, which this stub leaves
        /// unset.
        /// </summary>
        public static void Parse(DataSourceLoadOptionsBase loadOptions, Func<string, string> valueSource)
        {
            var skip = valueSource("skip");
            if (!string.IsNullOrEmpty(skip))
                loadOptions.Skip = int.Parse(skip, CultureInfo.InvariantCulture);

            var take = valueSource("take");
            if (!string.IsNullOrEmpty(take))
                loadOptions.Take = int.Parse(take, CultureInfo.InvariantCulture);

            var requireTotalCount = valueSource("requireTotalCount");
            if (!string.IsNullOrEmpty(requireTotalCount))
                loadOptions.RequireTotalCount = bool.Parse(requireTotalCount);

            var sort = valueSource("sort");
            if (!string.IsNullOrEmpty(sort))
                loadOptions.Sort = ParseJson(sort).Select(ToSortingInfo).ToArray();

            var filter = valueSource("filter");
            if (!string.IsNullOrEmpty(filter))
                loadOptions.Filter = (List<object>)ToPlain(ParseJson(filter));
        }

        private static JArray ParseJson(string json)
        {
            using (var reader = new JsonTextReader(new System.IO.StringReader(json)) { DateParseHandling = DateParseHandling.None })
                return JArray.Load(reader);
        }

        // An item is {"selector":"name","desc":true} or just "name".
        private static SortingInfo ToSortingInfo(JToken token)
        {
            if (token.Type == JTokenType.String)
                return new SortingInfo { Selector = (string)token };
            return new SortingInfo { Selector = (string)token["selector"], Desc = (bool?)token["desc"] ?? false };
        }

        private static object ToPlain(JToken token)
        {
            if (token is JArray array)
                return array.Select(ToPlain).ToList();
            return ((JValue)token).Value;
        }
    }
}
