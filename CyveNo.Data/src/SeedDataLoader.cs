using System;
using System.IO;
using System.Web;
using Effort.DataLoaders;

namespace CyveNo.Data
{
    /// <summary>
    /// Loads the seed CSV files (one per table) into the in-memory database. Effort's CsvDataLoader takes an absolute
    /// folder only: this resolves "~/" against the web root (or the application's folder outside a web host).
    /// </summary>
    public class SeedDataLoader : IDataLoader
    {
        public string Argument { get; set; }

        public ITableDataLoaderFactory CreateTableDataLoaderFactory()
        {
            var path = Argument ?? string.Empty;
            if (path.StartsWith("~/"))
            {
                var root = HttpRuntime.AppDomainAppPath ?? AppDomain.CurrentDomain.BaseDirectory;
                path = Path.Combine(root, path.Substring(2));
            }
            return new CsvDataLoader(path).CreateTableDataLoaderFactory();
        }
    }
}
