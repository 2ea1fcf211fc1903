/*
 * Adds one DataTable column for each public property of a type, named after the property and typed
 * with its property type.
 */
using System;
using System.Data;
using System.Reflection;


namespace Infrastructure.HelperClasses
{
    public static class DataTableExtension
    {
        /// <summary>
        /// Create a DataTable structure according 
        /// to the type mapped through the parameter "t"
        /// </summary>
        public static void CreateStructureCompatibleWith<T>(this DataTable dt, T t)
        {
            // Uses the instance's runtime type, so a derived object adds the derived type's
            // properties, and a null argument throws.
            var props = t.GetType().GetProperties();
            foreach (var property in props)
            {
                // A column name already in the table makes Add throw, so calling this twice on one
                // table fails.
                dt.Columns.Add(property.Name, property.PropertyType);
            }
        }

        public static void CreateStructureCompatibleWith(this DataTable dt, Type t)
        {
            var props = t.GetProperties();
            foreach (var property in props)
            {
                dt.Columns.Add(property.Name, property.PropertyType);
            }
        }
    }
}
