/*
 * Tests agent messaging and the decryption pipe. An agent receive loop must deliver plain and
 * anonymous objects in sending order with their ids. It must also drop frames whose length is
 * negative or longer than the bytes that follow, and still deliver a later whole message.
 * StreamMessaging must answer short and long requests and refuse a payload of the wrong type.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using Infrastructure.Communication.MessagePassing;
using Infrastructure.Security.Cryptography.DataProtection;
using Xunit;

namespace Infrastructure.Tests
{
    [Serializable]
    public class Note
    {
        public string Text;
    }

    public class MessagePassingTests
    {
        [Fact]
        public void Agents_PassPlainAndAnonymousObjectsOneAfterTheOther()
        {
            // A blocking collection lets the test thread wait for messages handed over by the
            // loop's callback.
            var received = new BlockingCollection<Tuple<int, byte[]>>();
            var server = AgentServer.StartReceiveLoop("infrastructure-tests-agent", (id, bytes) => received.Add(Tuple.Create(id, bytes)));

            AgentClient.Send("infrastructure-tests-agent", 7, new Note { Text = "plain" });
            AgentClient.Send("infrastructure-tests-agent", 8, new { Name = "ana", Count = 3 });

            Tuple<int, byte[]> message;
            Note note = null;
            Assert.True(received.TryTake(out message, 30000));
            Assert.Equal(7, message.Item1);
            // The bytes are decoded only here, by the test, with the expected type.
            AgentServer.Receive<Note>(message.Item2, value => note = value);
            Assert.Equal("plain", note.Text);

            var anonymous = new { Name = "", Count = 0 };
            Assert.True(received.TryTake(out message, 30000));
            Assert.Equal(8, message.Item1);
            // The empty anonymous object serves only as the template that gives Receive its type.
            AgentServer.Receive(message.Item2, anonymous, value => anonymous = value);
            Assert.Equal("ana", anonymous.Name);
            Assert.Equal(3, anonymous.Count);

            server.Shutdown();
        }

        [Fact]
        public void Agents_DropAMessageWhoseLengthIsNegativeOrLongerThanWhatIsSent()
        {
            var received = new BlockingCollection<int>();
            var errors = new ConcurrentQueue<Exception>();
            // The third argument collects errors from the loop. It has to stay empty, so bad
            // frames are dropped quietly.
            var server = AgentServer.StartReceiveLoop("infrastructure-tests-length", (id, bytes) => received.Add(id), errors.Enqueue);

            foreach (var length in new[] { -1, int.MaxValue })
                using (var pipe = new NamedPipeClientStream(".", "infrastructure-tests-length", PipeDirection.Out))
                {
                    pipe.Connect(30000);
                    // An 8-byte header with no body: four bytes holding 1 and then the length,
                    // most significant byte first, set to -1 or int.MaxValue.
                    pipe.Write(new byte[] { 0, 0, 0, 1, (byte)(length >> 24), (byte)(length >> 16), (byte)(length >> 8), (byte)length }, 0, 8);
                }
            AgentClient.Send("infrastructure-tests-length", 2, new Note { Text = "whole" });

            int messageId;
            Assert.True(received.TryTake(out messageId, 30000));
            // Only id 2 arrives, so neither bad frame reached the callback.
            Assert.Equal(2, messageId);
            Assert.Empty(errors);
            server.Shutdown();
        }

        [Fact]
        public void StreamMessaging_AnswersARequestWithTheDecryptedText()
        {
            const string sentence = "A protected sentence crosses the pipe and comes back whole.";
            // Repeating the sentence 100 times makes the payload far larger than the 512-byte
            // starting buffer.
            foreach (var text in new[] { sentence, string.Concat(Enumerable.Repeat(sentence, 100)) })
            {
                // Each server instance answers one request, so every round starts a new responder.
                var responder = new Thread(StreamMessaging.ResponseCryptoData);
                responder.Start();

                Assert.Equal(text, StreamMessaging.RequestCryptoData(DataProtector.Encrypt(text, "entropy", false), "entropy", false));
                Assert.True(responder.Join(30000));
            }

            var other = new MemoryStream();
            StreamMessaging.Send(other, new Note { Text = "not a request" });
            other.Position = 0;
            // A Note written by Send is refused when Data is expected, because the binder accepts
            // only Data.
            Assert.Throws<SerializationException>(() => StreamMessaging.Receive<Data>(other));
        }
    }
}
