using System;


namespace Infrastructure.HelperClasses
{
    /// <summary>
    /// Thin wrapper over Convert.FromBase64String. Malformed input throws FormatException.
    /// </summary>
    public static class StringExtensions
    {
        #region Infrastructure.Security.Cryptography

        /// <summary>
        /// Converts base64 encoded string to array of byte.
        /// </summary>
        /// <param name="value">Base64 encoded string</param>
        /// <returns>Array of byte</returns>
        public static byte[] FromBase64String(this string value)
        {
            return Convert.FromBase64String(value);
        }
        #endregion
    }
}
