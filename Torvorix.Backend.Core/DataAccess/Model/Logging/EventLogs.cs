using System;

namespace Torvorix.Backend.DataAccess.Model.Logging
{
    /// <summary>
    /// A row inserted into a table, with its content as JSON.
    /// </summary>
    public class DbInsertEventLog
    {
        public long Id { get; set; }

        public DateTime DateUtc { get; set; }

        public string UserName { get; set; }

        public string TableName { get; set; }

        public long EntityId { get; set; }

        public string Content { get; set; }
    }

    /// <summary>
    /// Something that happened in the system, named by its event code.
    /// </summary>
    public class SystemEventLog
    {
        public long Id { get; set; }

        public DateTime DateUtc { get; set; }

        public string UserName { get; set; }

        public string EventCode { get; set; }

        public string Details { get; set; }
    }
}
