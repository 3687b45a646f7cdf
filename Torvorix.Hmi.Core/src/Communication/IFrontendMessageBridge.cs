using System;
using System.Threading.Tasks;
using Torvorix.Communication.Core.Communication;
using Torvorix.Communication.Core.Messages;

namespace Torvorix.Hmi.Core.Communication
{
    /// <summary>
    /// The front end's way to the server.
    /// </summary>
    public interface IFrontendMessageBridge
    {
        /// <summary>
        /// Raised for each notification the server sends.
        /// </summary>
        event Action<MessageBase> NotificationReceived;

        /// <summary>
        /// Sends the message to the queue, the server's unless named, and gives its answer; an
        /// error reported back is thrown.
        /// </summary>
        Task<object> SendAsync(MessageBase message, string queueName = QueueNames.Server);
    }
}
