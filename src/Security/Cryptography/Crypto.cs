using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;

namespace Infrastructure.Security.Cryptography
{
    /// <summary>
    /// Provides a skeletal implementation of the encrypter/decrypter for securing and unsecuring objects and types.
    /// </summary>
    public abstract class Crypto
    {
        /// <summary>
        /// Encrypt a type or object, and returns encrypted data as a whole.
        /// </summary>
        public abstract byte[] Encrypt( string value );

        /// <summary>
        /// Encrypt a type or object, and returns encrypted data as a whole.
        /// </summary>
        public abstract byte[] Encrypt( object instance );

        /// <summary>
        /// Encrypt a type or object, and write encrypted data to the <paramref name="filename"/>.
        /// </summary>
        public abstract void Encrypt( string filename, string value );

        /// <summary>
        /// Encrypt a type or object, and write encrypted data to the <paramref name="filename"/>.
        /// </summary>
        public abstract void Encrypt( string filename, object instance );

        /// <summary>
        /// Decrypt encrypted data, and obtains a plaintext.
        /// </summary>
        public abstract void Decrypt( byte[] value, out string result );

        /// <summary>
        /// Decrypt encrypted data, and obtains a plaintext.
        /// </summary>
        public abstract void Decrypt( string filename, out string result );

        /// <summary>
        /// Decrypt encrypted data, and obtains the original object.
        /// </summary>
        public abstract void Decrypt( string filename, out object result );

        /// <summary>
        /// Decrypt encrypted data, and obtains the original object.
        /// </summary>
        public abstract void Decrypt<T>( string filename, out T result );

        /// <summary>
        /// Decrypt encrypted data, and obtains the original object.
        /// </summary>
        public abstract void Decrypt( byte[] value, out object result );

        /// <summary>
        /// Decrypt encrypted data, and obtains the original object.
        /// </summary>
        public abstract void Decrypt<T>( byte[] value, out T result );
    }

    /// <summary>
    /// Provides a helper class to facilitate the storage of a type or object, as well as
    /// retrieval of a type or object from a storage out of encrypted data to normal state back.
    /// </summary>
    public class Crypto<TSymmetricAlgorithm> : Crypto where TSymmetricAlgorithm : SymmetricAlgorithm, new()
    {
        /// <summary>
        /// Instances come only from Builder.
        /// </summary>
        private Crypto() { }

        /// <summary>
        /// Key lengths are held in bytes but ValidKeySize takes bits, so a 16-byte key is checked
        /// as 128.
        /// </summary>
        private const int SIZEOF_BYTE_IN_BITS = 8;

        private KeyValuePair<byte[], byte[]>? KeyIV_;

        public KeyValuePair<byte[], byte[]>? KeyIV
        {
            get { return KeyIV_; }
            private set
            {
                // Null is allowed and means a generated key; only the key length is checked, not
                // the IV.
                if( value.HasValue && !SymAlgo_.ValidKeySize( value.Value.Key.Length * SIZEOF_BYTE_IN_BITS ) ) throw new System.ArgumentOutOfRangeException( "KeyIV", "Invalid key size" );
                KeyIV_ = value;
            }
        }

        private int BlockSize_;

        private int BlockSize
        {
            get { return BlockSize_; }
            // Zero or less keeps the algorithm's default; the chosen size is also applied to the
            // algorithm.
            set { SymAlgo_.BlockSize = BlockSize_ = (value <= 0 ? SymAlgo_.BlockSize : value); }
        }

        private int KeySize_;

        private int KeySize
        {
            get { return KeySize_; }
            // Same rule as BlockSize: zero or less keeps the algorithm's default key size.
            set { SymAlgo_.KeySize = KeySize_ = (value <= 0 ? SymAlgo_.KeySize : value); }
        }

        private SymmetricAlgorithm SymAlgo_ = new TSymmetricAlgorithm();

        private ICryptoTransform GetCryptoTransform( Func<byte[], byte[], ICryptoTransform> cryptoTransformer )
        {
            // Without a supplied pair, the algorithm's generated key and IV are captured once and
            // reused, so this instance decrypts what it encrypted; another instance needs the pair
            // read from KeyIV.
            if( !KeyIV_.HasValue ) KeyIV_ = new KeyValuePair<byte[], byte[]>( SymAlgo_.Key, SymAlgo_.IV );

            var keyIV = KeyIV_.Value;

            // The stored pair goes straight to the transform, so a supplied key decides the
            // effective key size, not KeySize.
            return cryptoTransformer( keyIV.Key, keyIV.Value );
        }

        public override byte[] Encrypt( string value )
        {
            var cryptoTransform = GetCryptoTransform( SymAlgo_.CreateEncryptor );

            using( var ms = new MemoryStream() )
            {
                using( var cs = new CryptoStream( ms, cryptoTransform, CryptoStreamMode.Write ) )
                {
                    // The writer's default UTF-8 matches the StreamReader default used when
                    // decrypting.
                    using( var sw = new StreamWriter( cs ) )
                    {
                        sw.Write( value );
                        // The writer's buffer must reach the crypto stream before the final block
                        // is padded, or the tail of the text is missing from ms.
                        sw.Flush();
                        cs.FlushFinalBlock();

                        return ms.ToArray();
                    }
                }
            }
        }

        public override byte[] Encrypt( object instance )
        {
            var cryptoTransform = GetCryptoTransform( SymAlgo_.CreateEncryptor );

            using( var ms = new MemoryStream() )
            {
                using( var cs = new CryptoStream( ms, cryptoTransform, CryptoStreamMode.Write ) )
                {
                    var formatter = new BinaryFormatter();

                    // FlushFinalBlock writes the padding before the bytes are taken.
                    formatter.Serialize( cs, instance ); cs.FlushFinalBlock(); return ms.ToArray();
                }
            }
        }

        public override void Encrypt( string filename, string value )
        {
            File.WriteAllBytes( filename, this.Encrypt( value ) );
        }

        public override void Encrypt( string filename, object instance )
        {
            File.WriteAllBytes( filename, this.Encrypt( instance ) );
        }

        public override void Decrypt( byte[] value, out string result )
        {
            var cryptoTransform = GetCryptoTransform( SymAlgo_.CreateDecryptor );

            using( var ms = new MemoryStream( value ) )
            {
                using( var cs = new CryptoStream( ms, cryptoTransform, CryptoStreamMode.Read ) )
                {
                    using( var sr = new StreamReader( cs ) )
                    {
                        // A key or IV other than the encrypting pair typically fails here with a
                        // CryptographicException.
                        result = sr.ReadToEnd();
                    }
                }
            }
        }

        public override void Decrypt( string filename, out string result )
        {
            this.Decrypt( File.ReadAllBytes( filename ), out result );
        }

        public override void Decrypt( string filename, out object result )
        {
            this.Decrypt( File.ReadAllBytes( filename ), out result );
        }

        public override void Decrypt<T>( string filename, out T result )
        {
            this.Decrypt( File.ReadAllBytes( filename ), out result );
        }

        public override void Decrypt( byte[] value, out object result )
        {
            var cryptoTransform = GetCryptoTransform( SymAlgo_.CreateDecryptor );

            using( var ms = new MemoryStream( value ) )
            {
                using( var cs = new CryptoStream( ms, cryptoTransform, CryptoStreamMode.Read ) )
                {
                    var formatter = new BinaryFormatter();

                    result = formatter.Deserialize( cs );
                }
            }
        }

        public override void Decrypt<T>( byte[] value, out T result )
        {
            // Throws InvalidCastException when the stored object is not a T.
            object basicResult; this.Decrypt( value, out basicResult ); result = (T) basicResult;
        }

        /// <summary>
        /// Provides a helper class to create an instance of type <see cref="Crypto{TSymmetricAlgorithm}"/>.
        /// </summary>
        public class Builder
        {
            /// <summary>
            /// Null and zero defaults mean a generated key and the algorithm's own sizes.
            /// </summary>
            private KeyValuePair<byte[], byte[]>? KeyIV_;

            private int BlockSize_;

            private int KeySize_;

            /// <summary>
            /// Initializer order matters: KeyIV is checked against the algorithm's legal key sizes
            /// before BlockSize and KeySize are applied.
            /// </summary>
            public Crypto<TSymmetricAlgorithm> Build()
            {
                return new Crypto<TSymmetricAlgorithm>()
                {
                    KeyIV = KeyIV_, BlockSize = BlockSize_, KeySize = KeySize_
                };
            }

            public Crypto<TSymmetricAlgorithm>.Builder SetKeyIV( KeyValuePair<byte[], byte[]>? keyIV )
            {
                KeyIV_ = keyIV; return this;
            }

            public Crypto<TSymmetricAlgorithm>.Builder SetBlockSize( int blockSize )
            {
                BlockSize_ = blockSize; return this;
            }

            public Crypto<TSymmetricAlgorithm>.Builder SetKeySize( int keySize )
            {
                KeySize_ = keySize; return this;
            }
        }
    }
}
