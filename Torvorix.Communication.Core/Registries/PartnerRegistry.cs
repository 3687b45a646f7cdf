using System.Collections.Concurrent;
using System.Collections.Generic;
using Torvorix.Communication.Core.Messages;

namespace Torvorix.Communication.Core.Registries
{
    public interface IPartnerRegistryReader
    {
        /// <summary>
        /// The sender last seen under the partner id, or null for one never seen.
        /// </summary>
        ClientInfo GetCurrentUser(string partnerId);
    }

    /// <summary>
    /// Remembers the sender of each message the server receives.
    /// </summary>
    public class PartnerRegistry : IPartnerRegistryReader
    {
        private readonly ConcurrentDictionary<string, ClientInfo> _partners = new ConcurrentDictionary<string, ClientInfo>();

        public ICollection<string> PartnerIds => _partners.Keys;

        public void Register(ClientInfo clientInfo)
        {
            _partners[clientInfo.PartnerId] = clientInfo;
        }

        public ClientInfo GetCurrentUser(string partnerId)
        {
            ClientInfo clientInfo;
            return _partners.TryGetValue(partnerId, out clientInfo) ? clientInfo : null;
        }
    }
}
