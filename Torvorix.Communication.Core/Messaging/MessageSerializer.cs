using Newtonsoft.Json;
using Torvorix.Communication.Core.Messages;

namespace Torvorix.Communication.Core.Messaging
{
    /// <summary>
    /// Turns messages into the wire's strings and back: JSON with type names.
    /// </summary>
    public static class MessageSerializer
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.All };

        public static string Serialize(MessageBase message) => JsonConvert.SerializeObject(message, Settings);

        public static MessageBase Deserialize(string text) => JsonConvert.DeserializeObject<MessageBase>(text, Settings);
    }
}
