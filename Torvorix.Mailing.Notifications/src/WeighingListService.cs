using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using Torvorix.Backend.Core;
using Torvorix.Backend.DataAccess.Model;

namespace Torvorix.Mailing.Notifications.WeighingList
{
    /// <summary>
    /// Reads the measurements whose first weighing lies in the period, with contractor and cargo.
    /// </summary>
    public class WeighingListService : IWeighingListService
    {
        private readonly Func<IDbContext> _contextFactory;

        public WeighingListService(Func<IDbContext> contextFactory)
        {
            _contextFactory = contextFactory;
        }

        /// <summary>
        /// Reads before it returns, so an awaiting caller such as WeighingListNotification.Generate
        /// has finished when its call returns.
        /// </summary>
        public Task<List<Measurement>> GetWeighingListAsync(DateTime fromDate, DateTime toDate)
        {
            using (var context = _contextFactory())
            {
                return Task.FromResult(context.Measurements.Include(m => m.Contractor).Include(m => m.Cargo)
                    .Where(m => m.Date1Utc >= fromDate && m.Date1Utc <= toDate)
                    .OrderBy(m => m.Number).ToList());
            }
        }
    }
}
