using System;


namespace Infrastructure.HelperClasses
{
    public static class StringExtensions
    {
        #region Infrastructure.Security.Cryptography

        /// <summary>
        /// Coverts base64 metatd string to array of byte.
        /// </summary>
        /// <param name="value">Base64 metated string</param>
        /// <returns>Arrat of byte</returns>
        public static byte[] FromBase64String(this string value)
        {
            return Convert.FromBase64String(value);
        }
        #endregion
    }
}
