using System.IO.Pipes;

namespace Infrastructure.Security.Cryptography.DataProtection
{
    [System.Serializable]
    public class Data
    {
        public string EncryptedData;
        public string Entropy;
        public bool UseLocalMachine;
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
        private const int BUFFER_SIZE = 4096;


        /// <summary>
        /// Current implementation for this demo allows one named pipe only
        /// </summary>
        public const int MAX_NUMBER_OF_SERVER_INSTANCES = 1;


        public static void Send<T>(System.IO.Stream stream, T data)
        {
            var buffer = new byte[BUFFER_SIZE];
            new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Serialize(new System.IO.MemoryStream(buffer), data);
            stream.Write(buffer, 0, buffer.Length);
        }

        public static T Receive<T>(System.IO.Stream stream)
        {
            var buffer = new byte[BUFFER_SIZE];
            stream.Read(buffer, 0, buffer.Length);
            return (T)new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter().Deserialize(new System.IO.MemoryStream(buffer));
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

                try { stream.WaitForPipeDrain(); } catch (System.PlatformNotSupportedException) { }
                return Receive<string>(stream);
            }
        }

        /// <summary>
        /// lowClient
        /// </summary>
        public static void ResponseCryptoData()
        {
            using (var stream = new System.IO.Pipes.NamedPipeServerStream(PIPE_SERVER_NAME, PipeDirection.InOut, 1))
            {
                stream.WaitForConnection();

                var data = Receive<Data>(stream);

                var decryptedData = string.Empty;

                decryptedData = DataProtector.Decrypt(data.EncryptedData, data.Entropy, data.UseLocalMachine);

                Send(stream, decryptedData);

                try { stream.WaitForPipeDrain(); } catch (System.PlatformNotSupportedException) { }
                stream.Disconnect();
            }
        }
    }
}
