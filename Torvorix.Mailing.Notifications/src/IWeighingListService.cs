/*
 * Declares the source of measurements recorded between two dates, used to build weighing-list
 * notifications.
 */
using Torvorix.Backend.DataAccess.Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Torvorix.Mailing.Notifications.WeighingList
{
    public interface IWeighingListService
    {
        Task<List<Measurement>> GetWeighingListAsync(DateTime fromDate, DateTime toDate);
    }
}
