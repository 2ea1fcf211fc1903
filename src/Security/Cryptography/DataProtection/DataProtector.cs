/*
 * Wraps Windows DPAPI through ProtectedData. Encrypt encodes the text as UTF-16, protects it with
 * optional password entropy in the chosen scope and returns Base64. Decrypt reverses these steps,
 * and it needs the same password and scope to succeed.
 */
using System.Security.Cryptography;
using System.Text;
using System;

namespace Infrastructure.Security.Cryptography.DataProtection
{
    public static class DataProtector
    {
        private static byte[] GetEntropy(string password)
        {
            // An empty password means no extra entropy; a null password reaches Encoding.GetBytes
            // and throws.
            return (password == string.Empty) ? null : Encoding.Unicode.GetBytes(password);
        }

        private static DataProtectionScope GetDataProtectionScope(bool usesLocalMachine)
        {
            // LocalMachine lets any account on the machine unprotect the data, while CurrentUser
            // restricts it to the same user.
            return usesLocalMachine ? DataProtectionScope.LocalMachine : DataProtectionScope.CurrentUser;
        }

        public static string Encrypt(string data, string password, bool usesLocalMachine)
        {
            var plainTextData = Encoding.Unicode.GetBytes(data);

            var encryptedData = ProtectedData.Protect(plainTextData, GetEntropy(password), GetDataProtectionScope(usesLocalMachine));

            return Convert.ToBase64String(encryptedData);
        }

        public static string Decrypt(string data, string password, bool usesLocalMachine)
        {
            var encryptedData = Convert.FromBase64String(data);

            var plainTextData = ProtectedData.Unprotect(encryptedData, GetEntropy(password), GetDataProtectionScope(usesLocalMachine));

            return Encoding.Unicode.GetString(plainTextData);
        }
    }
}
