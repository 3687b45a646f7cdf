/*
 * Gives the backend its Entity Framework Core database on PostgreSQL. IDbContext names the tables
 * that handlers, loggers and services use, and TorvorixDbContext implements it with the Npgsql
 * provider. Each instance is built from a connection string and is disposed after one unit of
 * work, so callers create a fresh context for each message or log entry.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Torvorix.Backend.DataAccess.Model;
using Torvorix.Backend.DataAccess.Model.Logging;

namespace Torvorix.Backend.Core
{
    public interface IDbContext : IDisposable
    {
        DbSet<Measurement> Measurements { get; }

        DbSet<User> Users { get; }

        DbSet<Cargo> Cargoes { get; }

        DbSet<Driver> Drivers { get; }

        DbSet<Vehicle> Vehicles { get; }

        DbSet<Contractor> Contractors { get; }

        DbSet<SemiTrailer> SemiTrailers { get; }

        DbSet<Card> Cards { get; }

        DbSet<DbInsertEventLog> DbInsertEventLogs { get; }

        DbSet<SystemEventLog> SystemEventLogs { get; }

        /// <summary>
        /// Writes all additions and changes this context tracks in one call, and returns the number
        /// of entries written.
        /// </summary>
        int SaveChanges();
    }

    /// <summary>
    /// The database on PostgreSQL.
    /// </summary>
    public class TorvorixDbContext : DbContext, IDbContext
    {
        private readonly string _connectionString;

        public TorvorixDbContext(string connectionString)
        {
            _connectionString = connectionString;
        }

        public DbSet<Measurement> Measurements { get; set; }

        public DbSet<User> Users { get; set; }

        public DbSet<Cargo> Cargoes { get; set; }

        public DbSet<Driver> Drivers { get; set; }

        public DbSet<Vehicle> Vehicles { get; set; }

        public DbSet<Contractor> Contractors { get; set; }

        public DbSet<SemiTrailer> SemiTrailers { get; set; }

        public DbSet<Card> Cards { get; set; }

        public DbSet<DbInsertEventLog> DbInsertEventLogs { get; set; }

        public DbSet<SystemEventLog> SystemEventLogs { get; set; }

        /// <summary>
        /// EF Core calls this when the context is first used, so the connection string has to be
        /// set by the constructor before any query runs.
        /// </summary>
        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            optionsBuilder.UseNpgsql(_connectionString);
        }
    }
}
