/*
 * Exercises the cryptography and messaging helpers from the command line, taking a provider name
 * and a text. It encrypts and decrypts the text with a symmetric provider, then protects it and
 * has a second thread decrypt it over the named pipe. Last, it sends the provider and text as an
 * anonymous object to an agent receive loop and waits for the callback.
 */
using System.Threading;
using Infrastructure.Communication.MessagePassing;
using Infrastructure.HelperClasses;
using Infrastructure.Security.Cryptography;
using Infrastructure.Security.Cryptography.DataProtection;

namespace Infrastructure.Example
{
    /// <summary>
    /// Encrypts a text with a symmetric provider, protects it, has it decrypted over a named pipe
    /// and sends it to an agent: Example.exe PROVIDER TEXT
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // Fewer than two arguments ends here with an IndexOutOfRangeException.
            string provider = args[0], text = args[1];

            var crypto = SymmetricCryptoUtil.Make(provider);
            var encrypted = text.Encrypt(crypto);
            ConsoleLogger.Print("{0} encrypted: {1}", provider, encrypted.ToBase64String());
            ConsoleLogger.SuccessPrint("{0} decrypted: {1}", provider, encrypted.Decrypt(crypto));

            var protectedText = DataProtector.Encrypt(text, string.Empty, false);
            ConsoleLogger.Print("Protected: {0}", protectedText);
            // The responder must be started before the request, whose Connect waits at most ten
            // seconds for a server, and it answers exactly one request before its thread ends.
            var responder = new Thread(StreamMessaging.ResponseCryptoData);
            responder.Start();
            ConsoleLogger.SuccessPrint("Decrypted over the pipe: {0}", StreamMessaging.RequestCryptoData(protectedText, string.Empty, false));
            responder.Join();

            // Shutting the server down before the callback runs would lose the message, so the
            // callback sets this event and Main waits on it.
            var received = new ManualResetEvent(false);
            // The same anonymous object is both sent and passed to Receive as the template of the
            // type to read back.
            var message = new { Provider = provider, Text = text };
            var server = AgentServer.StartReceiveLoop("infrastructure-example-agent", (id, bytes) =>
                AgentServer.Receive(bytes, message, value => { ConsoleLogger.SuccessPrint("Agent message {0}: {1}", id, value); received.Set(); }));
            AgentClient.Send("infrastructure-example-agent", 1, message);
            received.WaitOne();
            server.Shutdown();
        }
    }
}
