/*
 * Tests the symmetric crypto helpers and DataProtector. Texts and serializable objects are
 * encrypted and decrypted in memory and through files. Providers are made from byte keys, from
 * strings, from strings under an encoding, and through a builder. Unknown provider names and wrong
 * key sizes must be refused. DataProtector is checked with and without entropy and against the
 * wrong entropy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CryptographicException = System.Security.Cryptography.CryptographicException;
using System.Text;
using Infrastructure.Security.Cryptography;
using Infrastructure.Security.Cryptography.DataProtection;
using Xunit;

namespace Infrastructure.Tests
{
    /// <summary>
    /// Marked serializable because the object overloads of Encrypt have to serialize it.
    /// </summary>
    [Serializable]
    public class Secret
    {
        public string Name;
        public int Code;
    }

    public class CryptographyTests
    {
        [Fact]
        public void Crypto_RoundTripsTextsAndObjectsInMemoryAndFiles()
        {
            var crypto = SymmetricCryptoUtil.Make("Aes");

            var encrypted = "texto secreto".Encrypt(crypto);
            // The ciphertext must differ from the plain UTF-8 bytes.
            Assert.NotEqual(Encoding.UTF8.GetBytes("texto secreto"), encrypted);
            Assert.Equal("texto secreto", encrypted.Decrypt(crypto));

            var secret = new Secret { Name = "ana", Code = 7 };
            Assert.Equal(7, secret.Encrypt(crypto).DecryptToType<Secret>(crypto).Code);
            // Casting to object selects the object overload, and DecryptToObject returns an object
            // that needs the cast back.
            Assert.Equal("ana", ((Secret)((object)secret).Encrypt(crypto).DecryptToObject(crypto)).Name);

            var file = Path.GetTempFileName();
            try
            {
                string text;
                // The temporary file is overwritten by each Encrypt, first with a text and then
                // with an object.
                crypto.Encrypt(file, "no arquivo");
                crypto.Decrypt(file, out text);
                Assert.Equal("no arquivo", text);

                Secret fromFile;
                crypto.Encrypt(file, (object)secret);
                crypto.Decrypt(file, out fromFile);
                Assert.Equal("ana", fromFile.Name);
            }
            finally { File.Delete(file); }
        }

        [Fact]
        public void Crypto_UsesTheGivenKeyAsBytesStringsOrEncodings()
        {
            // A 24-character ASCII string gives a 24-byte TripleDES key, with an 8-byte IV to
            // match the 8-byte block.
            var keyIV = new KeyValuePair<byte[], byte[]>(Encoding.ASCII.GetBytes("twenty-four-byte-key-3de"), new byte[8]);
            // A provider made by name and one from MakeTripleDES with the same key and IV must
            // decrypt each other's output.
            Assert.Equal("bytes", SymmetricCryptoUtil.Make("TripleDES", keyIV).Encrypt("bytes").Decrypt(SymmetricCryptoUtil.MakeTripleDES(keyIV)));

            Assert.Equal("strings", SymmetricCryptoUtil.Make("DES", "k3y!", "iv-8byte").Encrypt("strings").Decrypt(SymmetricCryptoUtil.MakeDES("k3y!", "iv-8byte")));

            var rijndael = SymmetricCryptoUtil.Make("Rijndael", Encoding.UTF8, "0123456789abcdef", Encoding.UTF8, "fedcba9876543210");
            // These keys hold only ASCII characters, so UTF-8 and ASCII give the same bytes and
            // both providers share the key.
            Assert.Equal("encodings", rijndael.Encrypt("encodings").Decrypt(SymmetricCryptoUtil.MakeRijndael(Encoding.ASCII, "0123456789abcdef", Encoding.ASCII, "fedcba9876543210")));
            // Changing the case of one key character changes the key, so decryption throws a
            // CryptographicException.
            Assert.Throws<CryptographicException>(() => rijndael.Encrypt("encodings").Decrypt(SymmetricCryptoUtil.MakeRijndael(Encoding.UTF8, "0123456789abcdeF", Encoding.UTF8, "fedcba9876543210")));

            // A 40-bit key size gives the 5-byte key checked below.
            var rc2 = SymmetricCryptoUtil.Builders.MakeRC2Builder().SetKeySize(40).Build();
            Assert.Equal("builder", rc2.Encrypt("builder").Decrypt(rc2));
            Assert.Equal(5, rc2.KeyIV.Value.Key.Length);
        }

        [Fact]
        public void Crypto_RefusesUnknownProvidersAndWrongKeySizes()
        {
            Assert.Throws<NotSupportedException>(() => SymmetricCryptoUtil.Make("Blowfish"));
            // The lowercase name "aes" is refused, so the provider name must match exactly in
            // case.
            Assert.Throws<NotSupportedException>(() => SymmetricCryptoUtil.Make("aes", "key", "iv"));
            // A 5-byte key isn't a valid AES size and is refused with ArgumentOutOfRangeException.
            Assert.Throws<ArgumentOutOfRangeException>(() => SymmetricCryptoUtil.Make("Aes", new KeyValuePair<byte[], byte[]>(new byte[5], new byte[16])));
        }

        [Fact]
        public void DataProtector_RoundTripsWithAndWithoutEntropyAndRefusesAWrongOne()
        {
            var protectedText = DataProtector.Encrypt("dados pessoais", "entropia", false);
            Assert.Equal("dados pessoais", DataProtector.Decrypt(protectedText, "entropia", false));
            // The same ciphertext with a different entropy cannot be unprotected.
            Assert.Throws<CryptographicException>(() => DataProtector.Decrypt(protectedText, "outra", false));

            // Empty entropy with the machine scope round-trips as well.
            Assert.Equal("sem entropia", DataProtector.Decrypt(DataProtector.Encrypt("sem entropia", string.Empty, true), string.Empty, true));
        }
    }
}
