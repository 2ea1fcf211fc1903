using System;

namespace Infrastructure.HelperClasses
{
    public static class ArrayOfByteExtensions
    {
        #region Infrastructure.Security.Cryptography

        /// <summary>
        /// Converts byte paramter to base64 metated string.
        /// </summary>
        /// <param name="value">Array of byte</param>
        /// <returns>Base64 metated string</returns>
        public static string ToBase64String(this byte[] value)
        {
            return Convert.ToBase64String(value);
        }
        #endregion
    }
}
