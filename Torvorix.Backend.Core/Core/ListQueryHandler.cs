using System.Linq;
using Microsoft.EntityFrameworkCore;
using Torvorix.Communication.Core.Messages;

namespace Torvorix.Backend.Core
{
    /// <summary>
    /// Answers all rows of the entity T.
    /// </summary>
    public class ListQueryHandler<T> : CommandHandlerBase<ListQuery<T>> where T : class
    {
        public override object Execute(IDbContext context, ListQuery<T> message, string partnerId)
        {
            return ((DbContext)context).Set<T>().ToList();
        }
    }
}
