using log4net;

namespace Torvorix.Logging
{
    /// <summary>
    /// Writes to the log4net logger of the given name.
    /// </summary>
    public class Log4NetLogger : ILogger
    {
        private readonly ILog _log;

        public Log4NetLogger(string name = "Torvorix")
        {
            _log = LogManager.GetLogger(typeof(Log4NetLogger).Assembly, name);
        }

        public void Debug(string message) => _log.Debug(message);

        public void Info(string message) => _log.Info(message);

        public void Error(string message) => _log.Error(message);
    }
}
