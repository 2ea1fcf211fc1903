using System;

namespace Infrastructure.HelperClasses
{
    /// <summary>
    /// Thin wrapper over Convert.ToBase64String. A null array throws ArgumentNullException.
    /// </summary>
    public static class ArrayOfByteExtensions
    {
        #region Infrastructure.Security.Cryptography

        /// <summary>
        /// Converts byte parameter to base64 encoded string.
        /// </summary>
        /// <param name="value">Array of byte</param>
        /// <returns>Base64 encoded string</returns>
        public static string ToBase64String(this byte[] value)
        {
            return Convert.ToBase64String(value);
        }
        #endregion
    }
}
