/*
 * Stamps outgoing messages with this partner's ClientInfo, which receivers use to answer on the
 * sender's queue. Build changes the message in place and returns it, so every message built here
 * shares one ClientInfo instance.
 */
using Torvorix.Communication.Core.Messages;

namespace Torvorix.Communication.Core.Messaging
{
    /// <summary>
    /// Stamps this partner as the sender of a message.
    /// </summary>
    public interface IMessageBuilder
    {
        T Build<T>(T message) where T : MessageBase;
    }

    public class MessageBuilder : IMessageBuilder
    {
        private readonly ClientInfo _clientInfo;

        public MessageBuilder(ClientInfo clientInfo)
        {
            _clientInfo = clientInfo;
        }

        public T Build<T>(T message) where T : MessageBase
        {
            message.ClientInfo = _clientInfo;
            return message;
        }
    }
}
