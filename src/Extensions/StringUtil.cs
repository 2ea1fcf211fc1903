namespace Infrastructure.Extensions
{
    using System;

    /// <summary>
    /// Normalizes null and the literal text "NULL", in any letter case, to an empty string.
    /// </summary>
    public static class StringUtil
    {
        /// <summary>
        /// Change NULL values to string.Empty.
        /// </summary>
        /// <param name="value">value to check against NULL</param>
        /// <returns>
        /// value provided when not NULL. 
        /// Otherwise, empty string.
        /// </returns>
        public static string ToValueOrEmpty(string value)
        {
            // "value" variable holds null only of program passed null instead
            // of string.empty.
            return null != value && value.ToUpper().CompareTo("NULL") == 0 ? "" : null == value ? string.Empty : value;
        }

        /// <summary>
        /// Change NULL and DBNull.Value values to string.Empty
        /// </summary>
        /// <param name="value">value to check against NULL or DBNull.Values</param>
        /// <returns>
        /// value provided when not NULL or DBNull. 
        /// Otherwise, empty string.
        /// </returns>
        public static string ToValueOrEmpty(object value)
        {
            // "Null" and "null" also become "". DBNull.Value yields string.Empty, and any other
            // object yields its ToString().
            return null != value && value.ToString().ToUpper().CompareTo("NULL") == 0 ? "" : null == value || DBNull.Value == value ? string.Empty : value.ToString();
        }
   }
}
