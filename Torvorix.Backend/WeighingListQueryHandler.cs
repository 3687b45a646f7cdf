/*
 * Answers a weighing-list query for a UTC period through IWeighingListService, which reads with
 * its own contexts instead of the one passed in.
 */
using Torvorix.Backend.Core;
using Torvorix.Communication.Core.Messages;
using Torvorix.Mailing.Notifications.WeighingList;

namespace Torvorix.Backend
{
    /// <summary>
    /// Answers the measurements of the period, with contractor and cargo.
    /// </summary>
    public class WeighingListQueryHandler : CommandHandlerBase<WeighingListQuery>
    {
        private readonly IWeighingListService _weighingListService;

        public WeighingListQueryHandler(IWeighingListService weighingListService)
        {
            _weighingListService = weighingListService;
        }

        public override object Execute(IDbContext context, WeighingListQuery message, string partnerId)
        {
            // Result blocks the message thread until the list is read; a failure arrives wrapped
            // in an AggregateException.
            return _weighingListService.GetWeighingListAsync(message.FromUtc, message.ToUtc).Result;
        }
    }
}
