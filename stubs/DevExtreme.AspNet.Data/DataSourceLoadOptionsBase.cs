// Stand-in for DevExtreme.AspNet.Data: the load options a DevExtreme data source sends (skip, take,
// requireTotalCount, sort, filter) and the key the controllers set.
using System.Collections;

namespace DevExtreme.AspNet.Data
{
    public class SortingInfo
    {
        public string Selector { get; set; }
        public bool Desc { get; set; }
    }

    public class DataSourceLoadOptionsBase
    {
        public int Skip { get; set; }
        public int Take { get; set; }
        public bool RequireTotalCount { get; set; }
        public SortingInfo[] Sort { get; set; }

        // Array form: ["field","op",value], ["field",value], ["!", [...]], [[...],"and"|"or",[...]].
        public IList Filter { get; set; }

        // Sorts the page last, so that skip/take over an unsorted or partly sorted source are stable.
        public string[] PrimaryKey { get; set; }

        // Paging is done on the sorted query; with or without this flag the page holds the same rows.
        public bool PaginateViaPrimaryKey { get; set; }
    }
}
