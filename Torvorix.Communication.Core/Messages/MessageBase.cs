using System;

namespace Torvorix.Communication.Core.Messages
{
    /// <summary>
    /// A message on the wire, with its own id and its sender.
    /// </summary>
    public abstract class MessageBase
    {
        public Guid Id { get; set; } = Guid.NewGuid();

        public ClientInfo ClientInfo { get; set; }
    }

    /// <summary>
    /// The sender of a message: its partner id, which is also its reply queue, and the name of
    /// its user.
    /// </summary>
    public class ClientInfo
    {
        public string PartnerId { get; set; }

        public string Name { get; set; }
    }

    /// <summary>
    /// A message that the server runs against the database.
    /// </summary>
    public abstract class BackendDbOperationMessage : MessageBase
    {
    }

    /// <summary>
    /// A command that belongs to a measurement.
    /// </summary>
    public interface IAssociatedCommand
    {
    }

    /// <summary>
    /// The answer to the message RequestId: its result, or the error that stopped it.
    /// </summary>
    public class ResponseMessage : MessageBase
    {
        public Guid RequestId { get; set; }

        public object Result { get; set; }

        public string Error { get; set; }
    }
}

namespace Torvorix.Communication.Core.Messages
{
    /// <summary>
    /// Asks the server for all rows of the entity T.
    /// </summary>
    public class ListQuery<T> : MessageBase
    {
    }
}

namespace Torvorix.Communication.Core.Messages
{
    /// <summary>
    /// Asks the server for the measurements whose first weighing lies between the two UTC dates.
    /// </summary>
    public class WeighingListQuery : MessageBase
    {
        public DateTime FromUtc { get; set; }

        public DateTime ToUtc { get; set; }
    }
}
