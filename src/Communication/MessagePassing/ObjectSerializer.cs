using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;

namespace Infrastructure.Communication.MessagePassing
{
    /// <summary>
    /// Provides a serializer to serialize objects into byte arrays and deserialize byte arrays into objects.
    /// </summary>
    /// <remarks>
    /// For performance, do not use this serializer to serialize anonymous types.
    /// </remarks>
    public class ObjectSerializer
    {
        /// <summary>
        /// The first byte of every payload tags its format, so the receiver can tell plain data
        /// from anonymous data.
        /// </summary>
        protected const byte SIGNATURE = 0xb;

        public static bool IsCompatible( byte[] raw_data )
        {
            // An empty array throws here instead of returning false.
            return SIGNATURE == raw_data[ 0 ];
        }

        protected virtual byte Signature { get { return ObjectSerializer.SIGNATURE; } }

        public virtual byte[] Serialize( object instance )
        {
            using( var stream = new MemoryStream() )
            {
                Formatter_.Serialize( stream, instance );

                // One extra byte in front for the format tag.
                var buffer = new byte[ stream.Length + 1 ];

                // Signature is virtual, so this shared code writes the subclass's tag too.
                buffer[ 0 ] = Signature;

                stream.Position = 0;

                stream.Read( buffer, 1, buffer.Length - 1 );

                return buffer;
            }
        }

        public virtual object Deserialize( byte[] data )
        {
            // Skips the tag byte without checking it.
            using( var stream = new MemoryStream( data, 1, data.Length - 1 ) )
            {
                return Formatter_.Deserialize( stream );
            }
        }

        private BinaryFormatter Formatter_ = new BinaryFormatter();
    }

    /// <summary>
    /// Provides a serializer to serialize anonymous objects into byte arrays and deserialize byte arrays into anonymous objects.
    /// </summary>
    /// <remarks>
    /// For performance, do not use this serializer to serialize non-anonymous types.
    /// </remarks>
    public sealed class AnonymousObjectSerializer : ObjectSerializer
    {
        private const byte SIGNATURE = 0xa0;

        public new static bool IsCompatible( byte[] raw_data )
        {
            return SIGNATURE == raw_data[ 0 ];
        }

        protected override byte Signature { get { return AnonymousObjectSerializer.SIGNATURE; } }

        public override byte[] Serialize( object instance )
        {
            var available_properties = new List<object>();

            var properties = instance.GetType().GetProperties();

            // Values go out in GetProperties order and are rebuilt positionally through T's
            // constructor, so both ends must use the same anonymous type shape.
            foreach( var property in properties ) available_properties.Add( property.GetValue( instance, null ) );

            return base.Serialize( available_properties );
        }

        public void Deserialize<T>( byte[] data, ref T anonymous_instance )
        {
            // Throws if the value count or types match no constructor of T.
            anonymous_instance = (T) Activator.CreateInstance( typeof( T ), ( (List<object>) base.Deserialize( data ) ).ToArray() );
        }
    }
}
