/*
 * Builds a DataTable from a list by reflection, with one typed column per readable property.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace GalriNo.Extensions
{
    public static class TabularExtensions
    {
        /// <summary>A table with one column per public property of <typeparamref name="T"/> and one row per item.</summary>
        public static DataTable ToDataTable<T>(this IList<T> items)
        {
            // Indexers are skipped because GetValue without arguments would throw on them.
            var properties = typeof(T).GetProperties().Where(p => p.CanRead && p.GetIndexParameters().Length == 0).ToList();
            var table = new DataTable(typeof(T).Name);
            // Nullable properties get their underlying column type, since a DataColumn does not
            // accept Nullable<T>.
            foreach (var property in properties)
                table.Columns.Add(property.Name, Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType);
            foreach (var item in items)
                table.Rows.Add(properties.Select(p => p.GetValue(item) ?? DBNull.Value).ToArray());
            return table;
        }
    }
}
