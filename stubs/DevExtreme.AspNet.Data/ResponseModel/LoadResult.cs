// Stand-in for DevExtreme.AspNet.Data.ResponseModel: the loaded page, serialized as {"data":[...],"totalCount":n}
// (totalCount left out when it was not asked for).
using System.Collections;
using System.ComponentModel;
using Newtonsoft.Json;

namespace DevExtreme.AspNet.Data.ResponseModel
{
    public class LoadResult
    {
        public IEnumerable data { get; set; }

        [DefaultValue(-1)]
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public int totalCount { get; set; } = -1;
    }
}
