namespace Infrastructure.Security.Cryptography
{
    public static class StringExtensions
    {
        #region Method


        /// <summary>
        /// Crypts the plain text.
        /// </summary>
        /// <returns>Encrypted byte array.</returns>
        public static byte[] Encrypt(this string value, Crypto crypto)
        {
            // Delegates to crypto.Encrypt and returns its bytes unchanged.
            return crypto.Encrypt(value);
        }

        #endregion
    }
}
