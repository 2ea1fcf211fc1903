/*
 * Receives the frames that ClientMessagePassing writes, on a background thread. ReceiveMessage
 * reuses one server pipe instance: it waits for a client, reads the id, the length and the payload
 * through ReadFromPipe, hands them to the callback, then disconnects before the next wait.
 * Shutdown, Dispose and the finalizer only set the shared Shutdown_ flag, which the loop checks
 * before each wait and again after each connection arrives.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;

namespace Infrastructure.Communication.MessagePassing
{
    /// <summary>
    /// Provides a helper class to receive named pipe messages.
    /// </summary>
    public sealed class ServerMessagePassing : IDisposable
    {
        private int Shutdown_;

        private bool Disposed_;

        private string Locator_;

        ~ServerMessagePassing() { this.Shutdown( false ); }

        public ServerMessagePassing( string locator )
        {
            this.Locator_ = locator;
        }

        /// <summary>
        /// Reverses the client's big-endian encoding: {0, 0, 1, 2} gives 258, and four 0xFF bytes
        /// give -1.
        /// </summary>
        private static int ByteArrayToInt32( byte[] bytes )
        {
            return ( bytes[ 0 ] << 24 ) + ( bytes[ 1 ] << 16 ) + ( bytes[ 2 ] << 8 ) + bytes[ 3 ];
        }

        private byte[] ReadFromPipe( PipeStream pipeStream, int size )
        {
            // The buffer starts at min(size, 4096) and doubles up to size; for example, size 10000
            // grows 4096, 8192, 10000. A negative size gives an empty buffer, skips the loop and
            // throws, while size 0 returns an empty array.
            var buffer = new byte[ Math.Max( 0, Math.Min( size, 4096 ) ) ];

            var bytesRead = 0;

            while( bytesRead < size )
            {
                if( bytesRead == buffer.Length ) Array.Resize( ref buffer, (int) Math.Min( size, 2L * buffer.Length ) );

                var count = pipeStream.Read( buffer, bytesRead, buffer.Length - bytesRead );

                // A zero-byte read means the client closed early, so the size check below throws
                // EndOfStreamException.
                if( 0 == count ) break;

                bytesRead += count;
            }

            if( bytesRead != size ) throw new EndOfStreamException( string.Format( "Invalid read. Read Requested = {0}, Read Executed = {1}", size, bytesRead ) );

            return buffer;
        }

        private void ReceiveMessage( Action<int, byte[]> receiver_message_loop, Action<Exception> receiver_message_loop_exception_handler )
        {
            // Up to twice the processor count of server instances may share this name, so several
            // loop threads can listen at once.
            using( var pipe = new NamedPipeServerStream( this.Locator_, PipeDirection.In, Environment.ProcessorCount * 2, PipeTransmissionMode.Byte, PipeOptions.None ) )
            {
                while( 0 == this.Shutdown_ )
                {
                    // IOException, including EndOfStreamException from a short frame, is dropped
                    // and the loop continues. Any other exception goes to the handler, or, with no
                    // handler, is rethrown and ends the thread.
                    try
                    {
                        pipe.WaitForConnection();

                        if( 0 != this.Shutdown_ ) break;

                        // The finally block disconnects even when a read or the callback throws,
                        // so the instance can accept the next client.
                        try
                        {
                            var message_id = ByteArrayToInt32( this.ReadFromPipe( pipe, 4 ) );

                            var buffer_size = ByteArrayToInt32( this.ReadFromPipe( pipe, 4 ) );

                            var buffer = this.ReadFromPipe( pipe, buffer_size );

                            receiver_message_loop( message_id, buffer );
                        }
                        finally { pipe.Disconnect(); }
                    }
                    catch( IOException ) { }
                    catch( Exception ex ) { if( null != receiver_message_loop_exception_handler ) receiver_message_loop_exception_handler( ex ); else throw; }
                }
            }
        }

        public void StartReceiveLoop( Action<int, byte[]> receiver_message_loop, Action<Exception> receiver_message_loop_exception_handler )
        {
            // IsBackground keeps the thread from holding the process open; each call starts one
            // more thread.
            new Thread( () => this.ReceiveMessage( receiver_message_loop, receiver_message_loop_exception_handler ) ) { IsBackground = true }.Start();
        }

        public void StartReceiveLoop( Action<int, byte[]> receiver_message_loop )
        {
            this.StartReceiveLoop( receiver_message_loop, null );
        }

        public void Shutdown()
        {
            this.Shutdown( true );
        }

        /// <summary>
        /// Runs only once. Passing true, as Shutdown and Dispose do, also cancels finalization.
        /// </summary>
        public void Shutdown( bool disposing )
        {
            if( !this.Disposed_ )
            {
                if( disposing ) GC.SuppressFinalize( this );

                Interlocked.Exchange( ref this.Shutdown_, 1 );

                this.Disposed_ = true;
            }
        }

        public void Dispose() { this.Shutdown(); }
    }
}
