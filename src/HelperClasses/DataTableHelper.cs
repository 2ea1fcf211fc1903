using System;
using System.Collections.Generic;
using System.Data;


namespace Infrastructure.HelperClasses
{
    /// <summary>
    /// Provides a set of static operations for the ADO.Net DataTable class
    /// </summary>
    public static class DataTableHelper
    {
        /// <summary>
        /// Transforms a colletion into DataRows and add the to the DataTable provided. 
        /// </summary>
        /// <remarks>
        ///  The transformation is guided by a transformer delegate. 
        /// </remarks>
        /// <typeparam name="TSource">Type of collection</typeparam>
        /// <param name="query">Instances to be transformed</param>
        /// <param name="dt">DataTable</param>
        /// <param name="mapper">transformer delegate</param>
        public static void Transform<TSource>(IEnumerable<TSource> query, DataTable dt, Action<TSource, DataRow> mapper)
        {
            // Columns come from the declared TSource. The table must not already contain these
            // column names.
            dt.CreateStructureCompatibleWith(typeof(TSource));
            // The enumerator is disposed even when mapper throws. Rows added before the failure
            // stay in the table.
            using (var enumerator = query.GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    var item = enumerator.Current;

                    // The lambda ignores its argument and captures item. It returns a row created
                    // from dt, so the row matches the table's columns before Rows.Add.
                    dt.Rows.Add(item.ToDataRow(arg =>
                    {
                        var dr = dt.NewRow();
                        mapper(item, dr);
                        return dr;
                    }));
                }
            }
        }

        /// <summary>
        /// Transforms a plain instance into a single DataRow and add the to the DataTable provided. 
        /// </summary>
        /// <remarks>
        ///  The transformation is guided by a transformer delegate. 
        /// </remarks>
        /// <typeparam name="TSource">Type of instance provided</typeparam>
        /// <param name="item">Instance to be transformed</param>
        /// <param name="dt">DataTable</param>
        /// <param name="mapper">transformer delegate</param>
        public static void Transform<TSource>(TSource item, DataTable dt, Action<TSource, DataRow> mapper)
        {
            // Unlike the collection overload, the columns follow the runtime type of item rather
            // than TSource.
            dt.CreateStructureCompatibleWith(item);
            dt.Rows.Add(item.ToDataRow(arg =>
            {
                var dr = dt.NewRow();
                mapper(item, dr);
                return dr;
            }));
        }

        public static System.Data.DataTable Create<TSource>(string tableName, IEnumerable<TSource> query, Action<TSource, DataRow> mapper)
        {
            // A fresh table guarantees that creating the columns cannot collide with existing
            // ones.
            var dataTable = new DataTable(tableName);
            Transform(query, dataTable, mapper);
            return dataTable;
        }

        public static System.Data.DataTable Create<TSource>(string tableName, TSource item, Action<TSource, DataRow> mapper)
        {
            var dataTable = new DataTable(tableName);
            Transform(item, dataTable, mapper);
            return dataTable;
        }
    }
}
