using System;


namespace Infrastructure.Extensions
{
    /// <summary>
    /// Provides a set of static methods for handling object
    /// </summary>
    public static class ObjectUtil
    {
        /// <summary>
        /// Check whether there is any need to set a default value 
        /// either when is DBNull or Null.
        /// </summary>
        /// <typeparam name="T">Return type</typeparam>
        /// <param name="value">value to check against DBNull.Value or null value</param>
        /// <returns>
        /// value provided when not DBNull or null. Otherwise, default(T).
        /// </returns>
        public static T ToValueOrDefault<T>(object value)
        {
            // Unboxing needs the exact type: a boxed int read as long throws InvalidCastException.
            // ToValueOrDefault<int>(DBNull.Value) returns 0.
            return null == value || DBNull.Value == value ?
                default(T) :
                (T)value;
        }
    }
}
