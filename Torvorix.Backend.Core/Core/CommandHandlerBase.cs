namespace Torvorix.Backend.Core
{
    /// <summary>
    /// Runs a message of any type; the server calls its handlers through it.
    /// </summary>
    public interface ICommandHandler
    {
        object Execute(IDbContext context, object message, string partnerId);
    }

    /// <summary>
    /// Runs messages of type T against the database and gives the answer for the sender.
    /// </summary>
    public abstract class CommandHandlerBase<T> : ICommandHandler
    {
        public abstract object Execute(IDbContext context, T message, string partnerId);

        public object Execute(IDbContext context, object message, string partnerId)
        {
            return Execute(context, (T)message, partnerId);
        }
    }
}
