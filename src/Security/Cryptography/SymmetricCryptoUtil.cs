/*
 * Turns a provider name plus an optional key/IV into a Crypto<T> for AES, Rijndael, DES, RC2 or
 * TripleDES. The string Make overloads switch on the name. The typed Make* methods encode key and
 * IV strings to bytes and forward to the KeyValuePair overloads, which set them on a fresh builder
 * from Builders and call Build. Block and key size are never set here, so each algorithm keeps its
 * defaults. GenerateStrongKey separately derives key bytes from a key, salt and hash name.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace Infrastructure.Security.Cryptography
{
    /// <summary>
    /// Provides some static convenient methods for symmetric cryptography.
    /// </summary>
    public static class SymmetricCryptoUtil
    {
        /// <summary>
        /// Names match exactly and case-sensitively, and "3DES" and "TripleDES" both give
        /// TripleDES. Any other name, null included, throws NotSupportedException. With no key/IV,
        /// the result adopts the algorithm's own generated key and IV on its first Encrypt or
        /// Decrypt, so decrypting elsewhere needs the KeyIV property read after that call.
        /// </summary>
        public static Crypto Make( string cryptoProviderName )
        {
            switch( cryptoProviderName )
            {
                case "Aes"                : return SymmetricCryptoUtil.MakeAes();
                case "Rijndael"           : return SymmetricCryptoUtil.MakeRijndael();
                case "DES"                : return SymmetricCryptoUtil.MakeDES();
                case "RC2"                : return SymmetricCryptoUtil.MakeRC2();
                case "3DES": case "TripleDES": return SymmetricCryptoUtil.MakeTripleDES();

                default: throw new System.NotSupportedException();
            }
        }

        /// <summary>
        /// A null keyIV behaves like the name-only overload. A key whose bit length the algorithm
        /// rejects makes Build throw ArgumentOutOfRangeException.
        /// </summary>
        public static Crypto Make( string cryptoProviderName, KeyValuePair<byte[], byte[]>? keyIV )
        {
            switch( cryptoProviderName )
            {
                case "Aes"                : return SymmetricCryptoUtil.MakeAes( keyIV );
                case "Rijndael"           : return SymmetricCryptoUtil.MakeRijndael( keyIV );
                case "DES"                : return SymmetricCryptoUtil.MakeDES( keyIV );
                case "RC2"                : return SymmetricCryptoUtil.MakeRC2( keyIV );
                case "3DES": case "TripleDES": return SymmetricCryptoUtil.MakeTripleDES( keyIV );

                default: throw new System.NotSupportedException();
            }
        }

        public static Crypto Make( string cryptoProviderName, string key, string initializationVector )
        {
            switch( cryptoProviderName )
            {
                case "Aes"                : return SymmetricCryptoUtil.MakeAes( key, initializationVector );
                case "Rijndael"           : return SymmetricCryptoUtil.MakeRijndael( key, initializationVector );
                case "DES"                : return SymmetricCryptoUtil.MakeDES( key, initializationVector );
                case "RC2"                : return SymmetricCryptoUtil.MakeRC2( key, initializationVector );
                case "3DES": case "TripleDES": return SymmetricCryptoUtil.MakeTripleDES( key, initializationVector );

                default: throw new System.NotSupportedException();
            }
        }

        /// <summary>
        /// The chosen encodings decide the byte counts and so whether the key is accepted. For
        /// example, "abcdefgh" gives 8 bytes in UTF-8 (64 bits, valid for DES) but 16 in UTF-16
        /// (128 bits, valid for AES).
        /// </summary>
        public static Crypto Make( string cryptoProviderName, Encoding keyEncoding, string key, Encoding initializationVectorEncoding, string initializationVector )
        {
            switch( cryptoProviderName )
            {
                case "Aes"                : return SymmetricCryptoUtil.MakeAes( keyEncoding, key, initializationVectorEncoding, initializationVector );
                case "Rijndael"           : return SymmetricCryptoUtil.MakeRijndael( keyEncoding, key, initializationVectorEncoding, initializationVector );
                case "DES"                : return SymmetricCryptoUtil.MakeDES( keyEncoding, key, initializationVectorEncoding, initializationVector );
                case "RC2"                : return SymmetricCryptoUtil.MakeRC2( keyEncoding, key, initializationVectorEncoding, initializationVector );
                case "3DES": case "TripleDES": return SymmetricCryptoUtil.MakeTripleDES( keyEncoding, key, initializationVectorEncoding, initializationVector );

                default: throw new System.NotSupportedException();
            }
        }

        /// <summary>
        /// The algorithm instance supplies its own random key and IV, as no key/IV is set.
        /// </summary>
        public static Crypto<AesManaged> MakeAes()
        {
            return SymmetricCryptoUtil.Builders.MakeAesBuilder().Build();
        }

        public static Crypto<RijndaelManaged> MakeRijndael()
        {
            return SymmetricCryptoUtil.Builders.MakeRijndaelBuilder().Build();
        }

        public static Crypto<DESCryptoServiceProvider> MakeDES()
        {
            return SymmetricCryptoUtil.Builders.MakeDESBuilder().Build();
        }

        public static Crypto<RC2CryptoServiceProvider> MakeRC2()
        {
            return SymmetricCryptoUtil.Builders.MakeRC2Builder().Build();
        }

        public static Crypto<TripleDESCryptoServiceProvider> MakeTripleDES()
        {
            return SymmetricCryptoUtil.Builders.MakeTripleDESBuilder().Build();
        }

        /// <summary>
        /// A null keyIV stays null in the builder, so this falls back to generated values, as
        /// MakeAes() does.
        /// </summary>
        public static Crypto<AesManaged> MakeAes( KeyValuePair<byte[], byte[]>? keyIV )
        {
            return SymmetricCryptoUtil.Builders.MakeAesBuilder().SetKeyIV( keyIV ).Build();
        }

        public static Crypto<RijndaelManaged> MakeRijndael( KeyValuePair<byte[], byte[]>? keyIV )
        {
            return SymmetricCryptoUtil.Builders.MakeRijndaelBuilder().SetKeyIV( keyIV ).Build();
        }

        public static Crypto<DESCryptoServiceProvider> MakeDES( KeyValuePair<byte[], byte[]>? keyIV )
        {
            return SymmetricCryptoUtil.Builders.MakeDESBuilder().SetKeyIV( keyIV ).Build();
        }

        public static Crypto<RC2CryptoServiceProvider> MakeRC2( KeyValuePair<byte[], byte[]>? keyIV )
        {
            return SymmetricCryptoUtil.Builders.MakeRC2Builder().SetKeyIV( keyIV ).Build();
        }

        public static Crypto<TripleDESCryptoServiceProvider> MakeTripleDES( KeyValuePair<byte[], byte[]>? keyIV )
        {
            return SymmetricCryptoUtil.Builders.MakeTripleDESBuilder().SetKeyIV( keyIV ).Build();
        }

        /// <summary>
        /// The key is encoded as UTF-16 and the IV as ASCII. For AES, a key of 8, 12 or 16 plain
        /// characters gives 16, 24 or 32 bytes (128, 192 or 256 bits); any other length fails
        /// validation in Build.
        /// </summary>
        public static Crypto<AesManaged> MakeAes( string key, string initializationVector )
        {
            return SymmetricCryptoUtil.MakeAes( CreateKeyIV( key, initializationVector ) );
        }

        public static Crypto<RijndaelManaged> MakeRijndael( string key, string initializationVector )
        {
            return SymmetricCryptoUtil.MakeRijndael( CreateKeyIV( key, initializationVector ) );
        }

        /// <summary>
        /// Under UTF-16, only a 4-character key gives DES its 8 bytes (64 bits).
        /// </summary>
        public static Crypto<DESCryptoServiceProvider> MakeDES( string key, string initializationVector )
        {
            return SymmetricCryptoUtil.MakeDES( CreateKeyIV( key, initializationVector ) );
        }

        public static Crypto<RC2CryptoServiceProvider> MakeRC2( string key, string initializationVector )
        {
            return SymmetricCryptoUtil.MakeRC2( CreateKeyIV( key, initializationVector ) );
        }

        /// <summary>
        /// Under UTF-16, TripleDES accepts keys of 8 or 12 characters, which give 128 or 192 bits.
        /// </summary>
        public static Crypto<TripleDESCryptoServiceProvider> MakeTripleDES( string key, string initializationVector )
        {
            return SymmetricCryptoUtil.MakeTripleDES( CreateKeyIV( key, initializationVector ) );
        }

        /// <summary>
        /// The defaults are a UTF-16 key (two bytes per plain character) and an ASCII IV (one byte
        /// per character, with non-ASCII characters becoming '?'). A 16-character IV thus fills
        /// AES's 16-byte block, while DES, RC2 and TripleDES take 8.
        /// </summary>
        private static KeyValuePair<byte[], byte[]> CreateKeyIV( string key, string initializationVector )
        {
            return SymmetricCryptoUtil.CreateKeyIV( Encoding.Unicode, key, Encoding.ASCII, initializationVector );
        }

        public static Crypto<AesManaged> MakeAes( Encoding keyEncoding, string key, Encoding initializationVectorEncoding, string initializationVector )
        {
            return SymmetricCryptoUtil.MakeAes( CreateKeyIV( keyEncoding, key, initializationVectorEncoding, initializationVector ) );
        }

        public static Crypto<RijndaelManaged> MakeRijndael( Encoding keyEncoding, string key, Encoding initializationVectorEncoding, string initializationVector )
        {
            return SymmetricCryptoUtil.MakeRijndael( CreateKeyIV( keyEncoding, key, initializationVectorEncoding, initializationVector ) );
        }

        public static Crypto<DESCryptoServiceProvider> MakeDES( Encoding keyEncoding, string key, Encoding initializationVectorEncoding, string initializationVector )
        {
            return SymmetricCryptoUtil.MakeDES( CreateKeyIV( keyEncoding, key, initializationVectorEncoding, initializationVector ) );
        }

        public static Crypto<RC2CryptoServiceProvider> MakeRC2( Encoding keyEncoding, string key, Encoding initializationVectorEncoding, string initializationVector )
        {
            return SymmetricCryptoUtil.MakeRC2( CreateKeyIV( keyEncoding, key, initializationVectorEncoding, initializationVector ) );
        }

        public static Crypto<TripleDESCryptoServiceProvider> MakeTripleDES( Encoding keyEncoding, string key, Encoding initializationVectorEncoding, string initializationVector )
        {
            return SymmetricCryptoUtil.MakeTripleDES( CreateKeyIV( keyEncoding, key, initializationVectorEncoding, initializationVector ) );
        }

        /// <summary>
        /// The arrays are exactly what the encodings return, with no padding or trimming; key
        /// validity is decided later by the KeyIV setter during Build.
        /// </summary>
        private static KeyValuePair<byte[], byte[]> CreateKeyIV( Encoding keyEncoding, string key, Encoding initializationVectorEncoding, string initializationVector )
        {
            return new KeyValuePair<byte[], byte[]>( keyEncoding.GetBytes( key ), initializationVectorEncoding.GetBytes( initializationVector ) );
        }

        /// <summary>
        /// Uses the key bytes as the password for PasswordDeriveBytes with the salt, then
        /// CryptDeriveKey with the named algorithm and hash, requesting key.Length * 8 bits, so a
        /// 24-byte key asks for 192 bits. The same IV array is returned as the pair's value, ready
        /// for Make(name, keyIV).
        /// </summary>
        public static KeyValuePair<byte[], byte[]> GenerateStrongKey( KeyValuePair<byte[], byte[]> keyIV, byte[] salt, string algorithmName, string algorithmHashName )
        {
            var key = keyIV.Key; var initializationVector = keyIV.Value;

            var passwordDeriveBytes = new PasswordDeriveBytes( key, salt );

            return new KeyValuePair<byte[], byte[]>( passwordDeriveBytes.CryptDeriveKey( algorithmName, algorithmHashName, key.Length * 8, initializationVector ), initializationVector );
        }

        /// <summary>
        /// Encodes key, IV and salt with their own encodings before the byte overload runs; with
        /// UTF-8 throughout, an 8-character key requests 64 bits.
        /// </summary>
        public static KeyValuePair<byte[], byte[]> GenerateStrongKey( Encoding keyEncoding, string key
                                                                    , Encoding initializationVectorEncoding, string initializationVector
                                                                    , Encoding saltEncoding, string salt, string algorithmName, string algorithmHashName )
        {
            return SymmetricCryptoUtil.GenerateStrongKey( new KeyValuePair<byte[], byte[]>( keyEncoding.GetBytes( key ), initializationVectorEncoding.GetBytes( initializationVector ) )
                                                        , saltEncoding.GetBytes( salt ), algorithmName, algorithmHashName );
        }

        /// <summary>
        /// Provides a small class of methods to facilitate the building of a <see cref="Crypto{TSymmetricAlgorithm}"/> object.
        /// </summary>
        public static class Builders
        {
            /// <summary>
            /// Each factory returns an empty builder (null key/IV, sizes 0), which Build reads as
            /// generated key/IV and default sizes. Callers can chain SetKeyIV, SetBlockSize and
            /// SetKeySize first.
            /// </summary>
            public static Crypto<AesManaged>.Builder MakeAesBuilder()
            {
                return new Crypto<AesManaged>.Builder();
            }

            public static Crypto<RijndaelManaged>.Builder MakeRijndaelBuilder()
            {
                return new Crypto<RijndaelManaged>.Builder();
            }

            public static Crypto<DESCryptoServiceProvider>.Builder MakeDESBuilder()
            {
                return new Crypto<DESCryptoServiceProvider>.Builder();
            }

            public static Crypto<RC2CryptoServiceProvider>.Builder MakeRC2Builder()
            {
                return new Crypto<RC2CryptoServiceProvider>.Builder();
            }

            public static Crypto<TripleDESCryptoServiceProvider>.Builder MakeTripleDESBuilder()
            {
                return new Crypto<TripleDESCryptoServiceProvider>.Builder();
            }
        }
    }
}
