namespace Infrastructure.Security.Cryptography
{
    public static class ArrayOfByteExtensions
    {
        /// <summary>
        /// Decrypts as text the array of byte.
        /// </summary>
        /// <returns>String message.</returns>
        public static string Decrypt(this byte[] value, Crypto crypto)
        {
            // The result is whatever crypto writes to its out argument. A null crypto throws
            // NullReferenceException.
            string result;
            crypto.Decrypt(value, out result);
            return result;
        }

        /// <summary>
        /// Decrypts as object the array of byte.
        /// </summary>
        /// <returns>Object instance.</returns>
        public static object DecryptToObject(this byte[] value, Crypto crypto)
        {
            object result;
            crypto.Decrypt(value, out result);
            return result;
        }

        /// <summary>
        /// Decrypts as T the array of byte.
        /// </summary>
        /// <typeparam name="T">.NET data type of the value to be returned.</typeparam>
        /// <returns>T instance.</returns>
        public static T DecryptToType<T>(this byte[] value, Crypto crypto)
        {
            // T picks the generic Decrypt on crypto. Nothing here checks that the decrypted
            // content really is a T.
            T result;
            crypto.Decrypt<T>(value, out result);
            return result;
        }
   }
}
