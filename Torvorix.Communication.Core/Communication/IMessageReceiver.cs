namespace Torvorix.Communication.Core.Communication
{
    /// <summary>
    /// Receives the messages sent to its queue.
    /// </summary>
    public interface IMessageReceiver
    {
        string QueueName { get; }
    }
}

namespace Torvorix.Communication.Core.Communication
{
    public static class QueueNames
    {
        /// <summary>
        /// The queue the server listens on.
        /// </summary>
        public const string Server = "Torvorix.Server";

        /// <summary>
        /// The queue the devices endpoint listens on.
        /// </summary>
        public const string Devices = "Torvorix.Devices";
    }
}
