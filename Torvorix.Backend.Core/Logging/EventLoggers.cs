/*
 * Records inserts and system events as rows in the database. Each entry gets the current UTC time
 * and the name of the user the partner registry holds for the calling partner. Every entry is
 * written through a new context from the factory and saved at once, so it is committed apart from
 * the caller's own context and its unsaved changes.
 */
using System;
using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using Torvorix.Backend.Core;
using Torvorix.Backend.DataAccess.Model.Logging;
using Torvorix.Communication.Core.Registries;

namespace Torvorix.Communication.Core.Logging
{
    public interface IDbInsertEventLogger
    {
        /// <summary>
        /// Records that the entity with the id was inserted into the table.
        /// </summary>
        void LogEvent<T>(string partnerId, Expression<Func<IDbContext, DbSet<T>>> table, long entityId, T entity) where T : class;
    }

    public interface ISystemEventLogger
    {
        void LogEvent(string partnerId, string eventCode, string details);
    }

    /// <summary>
    /// Writes both logs to the database, each entry in a context of its own.
    /// </summary>
    public class DbEventLogger : IDbInsertEventLogger, ISystemEventLogger
    {
        /// <summary>
        /// Ignoring reference loops lets entities whose navigation properties point back to each
        /// other be serialized instead of throwing.
        /// </summary>
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { ReferenceLoopHandling = ReferenceLoopHandling.Ignore };
        private readonly Func<IDbContext> _contextFactory;
        private readonly IPartnerRegistryReader _partnerRegistryReader;

        public DbEventLogger(Func<IDbContext> contextFactory, IPartnerRegistryReader partnerRegistryReader)
        {
            _contextFactory = contextFactory;
            _partnerRegistryReader = partnerRegistryReader;
        }

        public void LogEvent<T>(string partnerId, Expression<Func<IDbContext, DbSet<T>>> table, long entityId, T entity) where T : class
        {
            // The table name comes from the selector's member name, so the selector must be a
            // plain property access: c => c.Measurements gives "Measurements", and any other
            // expression fails the cast. UserName is null when the partner has no current user.
            Save(context => context.DbInsertEventLogs.Add(new DbInsertEventLog
            {
                DateUtc = DateTime.UtcNow,
                UserName = _partnerRegistryReader.GetCurrentUser(partnerId)?.Name,
                TableName = ((MemberExpression)table.Body).Member.Name,
                EntityId = entityId,
                Content = JsonConvert.SerializeObject(entity, Settings)
            }));
        }

        public void LogEvent(string partnerId, string eventCode, string details)
        {
            Save(context => context.SystemEventLogs.Add(new SystemEventLog
            {
                DateUtc = DateTime.UtcNow,
                UserName = _partnerRegistryReader.GetCurrentUser(partnerId)?.Name,
                EventCode = eventCode,
                Details = details
            }));
        }

        /// <summary>
        /// Opens a context, lets the caller add its entry, saves and disposes; a failing save
        /// throws to the caller.
        /// </summary>
        private void Save(Action<IDbContext> add)
        {
            using (var context = _contextFactory())
            {
                add(context);
                context.SaveChanges();
            }
        }
    }
}
