using System;
using Torvorix.Communication.Core.Communication;

namespace Torvorix.Communication.Local
{
    /// <summary>
    /// Receives the messages that LocalWire delivers to its queue and hands them on.
    /// </summary>
    public class MessageLocalReceiver : IMessageReceiver
    {
        public MessageLocalReceiver(string queueName)
        {
            QueueName = queueName;
        }

        public string QueueName { get; }

        public event Action<string> MessageReceived;

        public void ProcessReceivedMessage(string message)
        {
            MessageReceived?.Invoke(message);
        }
    }
}
