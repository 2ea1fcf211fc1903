/*
 * Server side of the pipe messaging used by AgentClient: StartReceiveLoop creates a
 * ServerMessagePassing and starts its receive thread. The Receive methods turn a received payload
 * back into a typed object and pass it to a callback.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;

namespace Infrastructure.Communication.MessagePassing
{
    /// <summary>
    /// Provides a collection of static methods for the server.
    /// </summary>
    public static class AgentServer
    {
        public static void Receive<T>( byte[] xs, T instance, Action<T> receiver )
        {
            if( null != receiver )
            {
                // The first byte picks the decoder. For the anonymous signature, a new T is built
                // by passing the stored property values, in order, to T's constructor; the passed
                // instance serves only as the type. Any other first byte sends the remaining bytes
                // through BinaryFormatter. With a null receiver nothing is decoded.
                if( AnonymousObjectSerializer.IsCompatible( xs ) ) new AnonymousObjectSerializer().Deserialize( xs, ref instance ); else instance = (T) new ObjectSerializer().Deserialize( xs );

                receiver( instance );
            }
        }

        public static void Receive<T>( byte[] xs, Action<T> receiver )
        {
            if( null != receiver ) receiver( (T) new ObjectSerializer().Deserialize( xs ) );
        }

        public static ServerMessagePassing StartReceiveLoop( string locator, Action<int, byte[]> receiver_message_loop,
                                                             Action<Exception> receiver_message_loop_exception_handler )
        {
            var result = new ServerMessagePassing( locator );

            result.StartReceiveLoop( receiver_message_loop, receiver_message_loop_exception_handler );

            // The server is returned so the caller can later call Shutdown or Dispose on it.
            return result;
        }

        public static ServerMessagePassing StartReceiveLoop( string locator, Action<int, byte[]> receiver_message_loop )
        {
            // With no handler, any non-IO exception is rethrown and ends the receive thread.
            return AgentServer.StartReceiveLoop( locator, receiver_message_loop, null );
        }
    }
}
