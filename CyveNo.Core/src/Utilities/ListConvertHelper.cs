/*
 * Converts between typed lists and DataTables by matching public property names to column names.
 * Each method pair handles values differently: ConvertTo and CreateItem store every value as a
 * string and silently skip columns that fail. ConvertToList and CreateItemNew keep the original
 * values and throw on a mismatch. ConvertDataTable and GetItem keep raw values. Further helpers
 * build a table from a $ | ~ delimited string and move DataTables to and from JSON with
 * Newtonsoft.Json.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Reflection;

namespace CyveNo.Core.Utilities
{
    public class ListConvertHelper
    {
        /// <summary>
        /// Columns come from T's public properties. Nullable&lt;X&gt; properties are unwrapped to
        /// X, because DataTable columns take the underlying type. Null property values are stored
        /// as DBNull.
        /// </summary>
        public static DataTable ConvertTo<T>(IList<T> list)
        {
            DataTable table = new DataTable();
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(typeof(T));
            foreach (PropertyDescriptor prop in properties)
            {
                table.Columns.Add(prop.Name, Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType);
            }

            foreach (T item in list)
            {
                DataRow row = table.NewRow();
                foreach (PropertyDescriptor prop in properties)
                {
                    row[prop.Name] = prop.GetValue(item) ?? System.DBNull.Value;
                }

                table.Rows.Add(row);
            }

            return table;
        }

        public static IList<T> ConvertTo<T>(IList<DataRow> rows)
        {
            // A null row list returns null rather than an empty list. An empty list returns an
            // empty result.
            IList<T> list = null;
            if (rows != null)
            {
                list = new List<T>();

                foreach (DataRow row in rows)
                {
                    T item = CreateItem<T>(row);
                    list.Add(item);
                }
            }

            return list;
        }

        /// <summary>
        /// A null table returns null. Otherwise the rows are copied into a list and passed to the
        /// string-based ConvertTo.
        /// </summary>
        public static IList<T> ConvertTo<T>(DataTable table)
        {
            if (table == null)
            {
                return null;
            }

            List<DataRow> rows = new List<DataRow>();

            foreach (DataRow row in table.Rows)
            {
                rows.Add(row);
            }

            return ConvertTo<T>(rows);
        }

        public static T CreateItem<T>(DataRow row)
        {
            // A null row gives default(T). Otherwise T is built with its parameterless
            // constructor.
            T item = default(T);
            if (row != null)
            {
                item = Activator.CreateInstance<T>();
                foreach (DataColumn column in row.Table.Columns)
                {
                    var prop = item.GetType().GetProperty(column.ColumnName);
                    try
                    {
                        // Every value is assigned as a string, and DBNull becomes "". A column
                        // with no matching property, or a property that is not string-typed,
                        // throws inside the try. The catch swallows that, so the column is skipped
                        // and the property keeps its default value.
                        object value = "";
                        if ((row[column.ColumnName].Equals(System.DBNull.Value)))
                        {
                            value = "";
                        }
                        else
                            value = row[column.ColumnName].ToString();
                        prop.SetValue(item, value, null);
                    }
                    catch (Exception exp)
                    {
                        string m = exp.Message;
                    }
                }
            }

            return item;
        }

        /// <summary>
        /// Builds an empty table named after T. Like ConvertTo, it unwraps Nullable&lt;X&gt;
        /// property types to X.
        /// </summary>
        public static DataTable CreateTable<T>()
        {
            Type entityType = typeof(T);
            DataTable table = new DataTable(entityType.Name);
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(entityType);

            foreach (PropertyDescriptor prop in properties)
            {
                table.Columns.Add(prop.Name, Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType);
            }

            // Create a DataTable and return.
            return table;
        }

        /// <summary>
        /// Converts a List of Generic List/Records to a Datatable
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="data"></param>
        /// <returns></returns>
        public DataTable ConvertToDataTable<T>(IList<T> data)
        {
            // This is an instance-method copy of the static ConvertTo(IList<T>): the same columns,
            // the same unwrapping and the same DBNull rule.
            PropertyDescriptorCollection props = TypeDescriptor.GetProperties(typeof(T));
            DataTable table = new DataTable();
            for (int i = 0; i < props.Count; i++)
            {
                PropertyDescriptor prop = props[i];
                table.Columns.Add(prop.Name, Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType);
            }
            foreach (T item in data)
            {
                DataRow row = table.NewRow();
                foreach (PropertyDescriptor prop in props)
                {
                    row[prop.Name] = prop.GetValue(item) ?? System.DBNull.Value;
                }

                table.Rows.Add(row);
            }

            return table;
        }

        /// <summary>
        /// Values keep their column type, and DBNull becomes null. A missing property or a value
        /// the property cannot accept throws out of the method, so one bad column fails the whole
        /// conversion.
        /// </summary>
        public static T CreateItemNew<T>(DataRow row)
        {
            string columnName;
            T obj = default(T);
            if (row != null)
            {
                obj = Activator.CreateInstance<T>();

                foreach (DataColumn column in row.Table.Columns)
                {
                    columnName = column.ColumnName;
                    PropertyInfo prop = obj.GetType().GetProperty(columnName);

                    try
                    {
                        object value = (row[columnName]).GetType() == typeof(DBNull) ? null : row[columnName];
                        prop.SetValue(obj, value, null);
                    }
                    catch
                    {
                        throw;
                    }
                }
            }
            return obj;
        }

        public static IList<T> ConvertToNew<T>(IList<DataRow> rows)
        {
            // A null row list returns null. Each row goes through CreateItemNew.
            IList<T> list = null;

            if (rows != null)
            {
                list = new List<T>();

                foreach (DataRow row in rows)
                {
                    T item = CreateItemNew<T>(row);
                    list.Add(item);
                }
            }

            return list;
        }

        /// <summary>
        /// Converts a datatable to a list
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="table"></param>
        /// <returns></returns>
        public static IList<T> ConvertToList<T>(DataTable table)
        {
            if (table == null)
            {
                return null;
            }

            List<DataRow> rows = new List<DataRow>();

            foreach (DataRow row in table.Rows)
            {
                rows.Add(row);
            }

            // Because conversion runs through CreateItemNew, typed values are kept and any
            // column-to-property mismatch throws. This differs from ConvertTo(DataTable), which
            // stores strings and skips mismatches.
            return ConvertToNew<T>(rows);
        }


        /// <summary>
        /// Takes a delimited string and converts it to datatable
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static DataTable ConvertStringToDataTable(string data)
        {

            //$ represent rows,
            //| Seperates columns,
            //~ column names and values
            DataTable table = new DataTable();
            // Firstly we'll need to get the rows
            bool isTrue = false;
            // Only the first $ segment adds columns, so later rows may use only those names, and
            // every | part must contain a ~. For example, "Name~Ann|Age~30$Name~Bo|Age~41" gives
            // columns Name and Age, two rows, and all values as strings.
            foreach (var row in data.Split('$'))
            {
                var dr = table.NewRow();
                foreach (var col in row.Split('|'))
                {
                    var columNamValue = col.Split('~');

                    if (!isTrue)
                    {
                        DataColumn dColum = new DataColumn(columNamValue[0]);
                        //We'll use the -First Row to set the Table Columns
                        table.Columns.Add(dColum);
                    }

                    //---Skip the columns, we are only intrested in the Row Values
                    dr[columNamValue[0]] = columNamValue[1];
                }
                // The flag is set after the first row, so columns are added only once.
                isTrue = true;
                //-----Add Row
                table.Rows.Add(dr);

            }
            return table;
        }


        //Optional Functions-----------Helper only
        //Method to convert DataTable to Json Serialize
        public static string ConvertDtToSerializedJson(DataTable table)
        {
            // Newtonsoft.Json writes a DataTable as a JSON array with one object per row, keyed by
            // column name.
            return JsonConvert.SerializeObject(table);

        }

        //Method to deserialize Json and return it as a string

        public static string ConvertDtToDeserializedJson(string value)
        {
            // Parsing without a target type gives a JSON token. ToString writes that token back
            // out as indented JSON, so the result is the input data reformatted.
            var response = JsonConvert.DeserializeObject(value);
            return response.ToString();
        }



        public static DataTable Tabulate(string json)
        {
            // The input must be a JSON object. The first array found anywhere in it, in document
            // order, becomes the table, and First throws if there is none.
            var jsonLinq = JObject.Parse(json);

            // Find the first array using Linq
            var srcArray = jsonLinq.Descendants().Where(d => d is JArray).First();
            var trgArray = new JArray();
            // Only object elements become rows, and only their scalar properties are kept. For
            // example, [{"a":1,"b":{"c":2}}] gives a table with column a only.
            foreach (JObject row in srcArray.Children<JObject>())
            {
                var cleanRow = new JObject();
                foreach (JProperty column in row.Properties())
                {
                    // Only include JValue types
                    if (column.Value is JValue)
                    {
                        cleanRow.Add(column.Name, column.Value);
                    }
                }

                trgArray.Add(cleanRow);
            }

            // Newtonsoft.Json infers column names and types from the cleaned rows.
            return JsonConvert.DeserializeObject<DataTable>(trgArray.ToString());
        }



        //--Another convert in a make it easy approach

        /// <summary>
        /// Convert Datatable to List
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="dt"></param>
        /// <returns></returns>
        public static List<T> ConvertDataTable<T>(DataTable dt)
        {
            List<T> data = new List<T>();
            // Each row becomes a T through GetItem. An empty table gives an empty list.
            foreach (DataRow row in dt.Rows)
            {
                T item = GetItem<T>(row);
                data.Add(item);
            }
            return data;
        }

        public static T GetItem<T>(DataRow dr)
        {
            Type temp = typeof(T);
            T obj = Activator.CreateInstance<T>();

            foreach (DataColumn column in dr.Table.Columns)
            {
                // Column and property names must match exactly, including case. The raw cell value
                // is assigned unchanged, so DBNull or a value of another type makes SetValue
                // throw.
                foreach (PropertyInfo pro in temp.GetProperties())
                {
                    if (pro.Name == column.ColumnName)
                        pro.SetValue(obj, dr[column.ColumnName], null);
                }
            }
            return obj;
        }
    }
}
