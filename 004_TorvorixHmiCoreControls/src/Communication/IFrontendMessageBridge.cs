using System;
using System.Threading.Tasks;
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
        /// Sends the message to the server and gives its answer; an error the server reports is
        /// thrown.
        /// </summary>
        Task<object> SendAsync(MessageBase message);
    }
}
