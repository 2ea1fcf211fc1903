/*
 * Sends one framed message over a named pipe. It opens an outbound client pipe, writes a 4-byte
 * message id, then a 4-byte payload length, then the payload, and retries the whole send on pipe
 * errors.
 */
using System.IO;
using System.IO.Pipes;

namespace Infrastructure.Communication.MessagePassing
{
    /// <summary>
    /// Provides a helper class to send messages via named pipe.
    /// </summary>
    public sealed class ClientMessagePassing
    {
        private string ServerName_;

        private string Locator_;

        public ClientMessagePassing( string server_name, string locator )
        {
            this.ServerName_ = server_name;

            this.Locator_ = locator;
        }

        /// <summary>
        /// Big-endian order, so 258 becomes {0, 0, 1, 2}, which
        /// ServerMessagePassing.ByteArrayToInt32 reads back as 258.
        /// </summary>
        private static byte[] Int32ToByteArray( int number )
        {
            return new byte[] { (byte)(number >> 24), (byte)(number >> 16), (byte)(number >> 8), (byte)(number) };
        }

        private void WriteToPipe( PipeStream pipeStream, byte[] buffer )
        {
            pipeStream.Write( buffer, 0, buffer.Length );

            // Waits until the reader has taken the bytes; the wait is skipped on platforms that
            // don't support it.
            try { pipeStream.WaitForPipeDrain(); } catch( System.PlatformNotSupportedException ) { }
        }

        public void SendMessage( int message_id, byte[] buffer )
        {
            // Makes up to 16 attempts, each connecting with a 2-minute timeout. Only
            // FileNotFoundException and IOException are retried, and the 16th failure is rethrown.
            // On success, break leaves the loop after the pipe is disposed.
            for( int index = 0; index <= 15; ++index )
            {
                try
                {
                    using( var pipe = new NamedPipeClientStream( this.ServerName_, this.Locator_, PipeDirection.Out ) )
                    {
                        pipe.Connect( 2 * 60 * 1000 );

                        this.WriteToPipe( pipe, ClientMessagePassing.Int32ToByteArray( message_id ) );

                        this.WriteToPipe( pipe, ClientMessagePassing.Int32ToByteArray( buffer.Length ) );

                        this.WriteToPipe( pipe, buffer );

                        break;
                    }
                }
                catch( FileNotFoundException ) { if( 15 == index ) throw; }
                catch( IOException ) { if( 15 == index ) throw; }
            }
        }
    }
}
