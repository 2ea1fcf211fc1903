/*
 * Sends a protected string and its entropy and scope from a client to a server over one named
 * pipe. The server decrypts the string with DataProtector and returns the plain text. Both sides
 * use Send and Receive, which move one BinaryFormatter payload per call. The receiver names the
 * only type it accepts. ResponseCryptoData has to be listening, usually on another thread, before
 * RequestCryptoData is called, because each server instance serves a single request and then
 * disconnects.
 */
using System.IO.Pipes;

namespace Infrastructure.Security.Cryptography.DataProtection
{
    /// <summary>
    /// Request body carried from RequestCryptoData to ResponseCryptoData, holding the three
    /// arguments of DataProtector.Decrypt.
    /// </summary>
    [System.Serializable]
    public class Data
    {
        public string EncryptedData;
        public string Entropy;
        public bool UseLocalMachine;
    }

    /// <summary>
    /// Binds only the type that a receiver expects.
    /// </summary>
    internal sealed class ExpectedTypeBinder : System.Runtime.Serialization.SerializationBinder
    {
        private readonly System.Type Expected_;

        public ExpectedTypeBinder(System.Type expected)
        {
            Expected_ = expected;
        }

        /// <summary>
        /// Both the full type name and the full assembly name must equal those of the expected
        /// type. Anything else is refused with a SerializationException naming both types, so a
        /// Note read as Data fails here.
        /// </summary>
        public override System.Type BindToType(string assemblyName, string typeName)
        {
            if (typeName == Expected_.FullName && assemblyName == Expected_.Assembly.FullName) return Expected_;
            throw new System.Runtime.Serialization.SerializationException(string.Format("{0}, {1} isn't {2}", typeName, assemblyName, Expected_.AssemblyQualifiedName));
        }
    }

    /// <summary>
    /// Exchanges decryption requests and responses over a named pipe.
    /// </summary>
    public static class StreamMessaging
    {
        /// <summary>
        /// intended to be paired with DecrypServer namespace
        /// </summary>
        private const string PIPE_SERVER_NAME = "DECRYPTORPIPE";
        private const int BUFFER_SIZE = 512;


        /// <summary>
        /// Current implementation for this demo allows one named pipe only
        /// </summary>
        public const int MAX_NUMBER_OF_SERVER_INSTANCES = 1;


        public static void Send<T>(System.IO.Stream stream, T data)
        {
            // 512 is only the starting capacity, and the stream grows for larger payloads.
            var buffer = new System.IO.MemoryStream(BUFFER_SIZE);
            new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(buffer, data);
            // GetBuffer returns the whole underlying array, which can be longer than the data, so
            // only Length bytes are written, in a single Write.
            stream.Write(buffer.GetBuffer(), 0, (int)buffer.Length);
        }

        public static T Receive<T>(System.IO.Stream stream)
        {
            return (T)new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter { Binder = new ExpectedTypeBinder(typeof(T)) }.Deserialize(stream);
        }

        /// <summary>
        /// highClient
        /// </summary>
        public static string RequestCryptoData(string encryptedData, string entropy, bool useLocalMachine)
        {
            using (var stream = new System.IO.Pipes.NamedPipeClientStream(".", PIPE_SERVER_NAME, PipeDirection.InOut))
            {
                // Server connection
                stream.Connect(10000);

                var data = new Data { EncryptedData = encryptedData, Entropy = entropy, UseLocalMachine = useLocalMachine };
                Send(stream, data);

                // Waits until the server has read the request. Platforms without pipe drain
                // support throw PlatformNotSupportedException, which is ignored so the call still
                // goes on to read the reply.
                try { stream.WaitForPipeDrain(); } catch (System.PlatformNotSupportedException) { }
                // Blocks until the server writes the decrypted string.
                return Receive<string>(stream);
            }
        }

        /// <summary>
        /// lowClient
        /// </summary>
        public static void ResponseCryptoData()
        {
            // With one allowed instance, a second server on the same name at the same time cannot
            // be created.
            using (var stream = new System.IO.Pipes.NamedPipeServerStream(PIPE_SERVER_NAME, PipeDirection.InOut, MAX_NUMBER_OF_SERVER_INSTANCES))
            {
                stream.WaitForConnection();

                var data = Receive<Data>(stream);

                // A wrong entropy or scope makes this throw, and the client then gets no reply.
                var decryptedData = DataProtector.Decrypt(data.EncryptedData, data.Entropy, data.UseLocalMachine);

                Send(stream, decryptedData);

                // Draining before Disconnect lets the client read the whole reply before the pipe
                // closes.
                try { stream.WaitForPipeDrain(); } catch (System.PlatformNotSupportedException) { }
                stream.Disconnect();
            }
        }
    }
}
