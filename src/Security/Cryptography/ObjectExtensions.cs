namespace Infrastructure.Security.Cryptography
{
	public static class ObjectExtensions
	{
        #region Methods (1) 

        // Public Methods (1) 

        /// <summary>
        /// Crypts the plain text.
        /// </summary>
        /// <returns>Encrypted byte array.</returns>
        public static byte[] Encrypt(this object value, Crypto crypto)
        {
            // This applies to any value. A string with this namespace imported binds to the more
            // specific string overload instead.
            return crypto.Encrypt(value);
        }
        #endregion Methods 
    }
}
