/*
 * Exercises LocalWire, which routes string messages to receivers by queue name, and the message
 * serializer used with it. Listen collects whatever a receiver raises into a BlockingCollection,
 * and Next takes the next message with a timeout. This way delivery on another thread can be
 * awaited without fixed sleeps. The tests cover delivery order, the first receiver of a queue
 * taking its messages, sending while receivers of other queues come and go, and a serialization
 * round trip.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Torvorix.Communication.Core.Messages;
using Torvorix.Communication.Core.Messaging;
using Torvorix.Communication.Local;
using Xunit;

namespace Torvorix.Tests.Communication
{
    public class LocalWireTests
    {
        private static BlockingCollection<string> Listen(MessageLocalReceiver receiver)
        {
            var received = new BlockingCollection<string>();
            receiver.MessageReceived += received.Add;
            return received;
        }

        private static string Next(BlockingCollection<string> received, double seconds = 5)
        {
            string message;
            // Gives null when nothing arrives within the given seconds, which the tests use to
            // assert that a message did not come.
            return received.TryTake(out message, TimeSpan.FromSeconds(seconds)) ? message : null;
        }

        [Fact]
        public void DeliversInOrderToTheFirstReceiverOfAQueueUntilItIsDisposed()
        {
            var wire = new LocalWire();
            var receiver = new MessageLocalReceiver("server");
            var second = new MessageLocalReceiver("server");
            var received = Listen(receiver);
            var receivedBySecond = Listen(second);
            wire.InitializeReceiver(receiver);
            wire.InitializeReceiver(second);

            // No receiver listens on the queue "nobody", so this message is dropped and never
            // shows up on "server".
            wire.SendMessage("nobody", "lost");
            for (var i = 0; i < 5; i++)
            {
                wire.SendMessage("server", "message " + i);
            }

            for (var i = 0; i < 5; i++)
            {
                Assert.Equal("message " + i, Next(received));
            }

            // After the first receiver is disposed, the second one on the same queue still gets
            // nothing: neither the earlier messages nor this one.
            wire.DisposeReceiver(receiver);
            wire.SendMessage("server", "after dispose");
            Assert.Null(Next(received, 0.5));
            Assert.Empty(receivedBySecond);
        }

        [Fact]
        public void SendsWhileReceiversOfOtherQueuesComeAndGo()
        {
            var wire = new LocalWire();
            var receiver = new MessageLocalReceiver("server");
            var received = Listen(receiver);
            wire.InitializeReceiver(receiver);

            // Creates and disposes 20000 receivers on other queues while the main thread keeps
            // sending, so sending and receiver changes overlap. Every message sent must still
            // arrive once and in order.
            var churn = Task.Run(() =>
            {
                for (var i = 0; i < 20000; i++)
                {
                    var frontend = new MessageLocalReceiver("frontend " + i);
                    wire.InitializeReceiver(frontend);
                    wire.DisposeReceiver(frontend);
                }
            });
            var sent = 0;
            while (!churn.IsCompleted)
            {
                wire.SendMessage("server", "message " + sent++);
            }

            churn.Wait();
            for (var i = 0; i < sent; i++)
            {
                Assert.Equal("message " + i, Next(received));
            }
        }

        [Fact]
        public void MessageKeepsItsTypeAndSenderOnTheWire()
        {
            var message = new MessageBuilder(new ClientInfo { PartnerId = "frontend-1", Name = "operator" })
                .Build(new ResponseMessage { RequestId = Guid.NewGuid(), Result = 42L });

            // The round trip must rebuild the concrete ResponseMessage type, and the result must
            // come back as a long for the comparison with 42L to hold.
            var copy = Assert.IsType<ResponseMessage>(MessageSerializer.Deserialize(MessageSerializer.Serialize(message)));

            Assert.Equal(message.Id, copy.Id);
            Assert.Equal(message.RequestId, copy.RequestId);
            Assert.Equal(42L, copy.Result);
            Assert.Equal("frontend-1", copy.ClientInfo.PartnerId);
            Assert.Equal("operator", copy.ClientInfo.Name);
        }
    }
}
