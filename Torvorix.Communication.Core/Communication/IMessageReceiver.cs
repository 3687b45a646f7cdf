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
