/*
 * Matches requests to replies over the LocalWire. SendAsync stores a completion under the
 * message's Id, sends the built message and waits. OnMessageReceived is called with each text
 * arriving on the front end's queue. It completes the entry whose Id equals a ResponseMessage's
 * RequestId. Anything else goes to NotificationReceived, including a reply whose request is not
 * pending. The pending map is the only shared state between the two paths.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Torvorix.Communication.Core.Communication;
using Torvorix.Communication.Core.Messages;
using Torvorix.Communication.Core.Messaging;
using Torvorix.Communication.Local;
using Torvorix.Hmi.Core.Communication;

namespace Torvorix.Frontend
{
    /// <summary>
    /// Sends messages to the server's or another queue and completes each with the answer that comes back
    /// on the front end's own queue; other messages there are the server's notifications.
    /// </summary>
    public class FrontendMessageBridge : IFrontendMessageBridge
    {
        /// <summary>
        /// Keyed by request Id; an entry lives from just before the send until its reply arrives.
        /// </summary>
        private readonly ConcurrentDictionary<Guid, TaskCompletionSource<ResponseMessage>> _pending =
            new ConcurrentDictionary<Guid, TaskCompletionSource<ResponseMessage>>();
        private readonly LocalWire _wire;
        private readonly IMessageBuilder _messageBuilder;

        public FrontendMessageBridge(LocalWire wire, IMessageBuilder messageBuilder)
        {
            _wire = wire;
            _messageBuilder = messageBuilder;
        }

        public event Action<MessageBase> NotificationReceived;

        public async Task<object> SendAsync(MessageBase message, string queueName = QueueNames.Server)
        {
            // Continuations run asynchronously, so SetResult in OnMessageReceived doesn't run the
            // caller's code on the receiving thread.
            var completion = new TaskCompletionSource<ResponseMessage>(TaskCreationOptions.RunContinuationsAsynchronously);
            // Registered before sending, so a fast reply cannot arrive ahead of its entry; a
            // reused Id replaces the earlier entry.
            _pending[message.Id] = completion;
            _wire.SendMessage(queueName, MessageSerializer.Serialize(_messageBuilder.Build(message)));
            var response = await completion.Task;
            if (response.Error != null)
            {
                throw new InvalidOperationException(response.Error);
            }

            return response.Result;
        }

        public void OnMessageReceived(string text)
        {
            var message = MessageSerializer.Deserialize(text);
            var response = message as ResponseMessage;
            TaskCompletionSource<ResponseMessage> completion;
            if (response != null && _pending.TryRemove(response.RequestId, out completion))
            {
                completion.SetResult(response);
            }
            else
            {
                NotificationReceived?.Invoke(message);
            }
        }
    }
}
