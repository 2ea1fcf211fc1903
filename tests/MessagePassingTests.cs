using System;
using System.Collections.Concurrent;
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
            var received = new BlockingCollection<Tuple<int, byte[]>>();
            var server = AgentServer.StartReceiveLoop("infrastructure-tests-agent", (id, bytes) => received.Add(Tuple.Create(id, bytes)));

            AgentClient.Send("infrastructure-tests-agent", 7, new Note { Text = "plain" });
            AgentClient.Send("infrastructure-tests-agent", 8, new { Name = "ana", Count = 3 });

            Tuple<int, byte[]> message;
            Note note = null;
            Assert.True(received.TryTake(out message, 30000));
            Assert.Equal(7, message.Item1);
            AgentServer.Receive<Note>(message.Item2, value => note = value);
            Assert.Equal("plain", note.Text);

            var anonymous = new { Name = "", Count = 0 };
            Assert.True(received.TryTake(out message, 30000));
            Assert.Equal(8, message.Item1);
            AgentServer.Receive(message.Item2, anonymous, value => anonymous = value);
            Assert.Equal("ana", anonymous.Name);
            Assert.Equal(3, anonymous.Count);

            server.Shutdown();
        }

        [Fact]
        public void StreamMessaging_AnswersARequestWithTheDecryptedText()
        {
            const string sentence = "A protected sentence crosses the pipe and comes back whole.";
            var responder = new Thread(StreamMessaging.ResponseCryptoData);
            responder.Start();

            Assert.Equal(sentence, StreamMessaging.RequestCryptoData(DataProtector.Encrypt(sentence, "entropy", false), "entropy", false));
            Assert.True(responder.Join(30000));
        }
    }
}
