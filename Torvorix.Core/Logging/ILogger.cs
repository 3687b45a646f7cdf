/*
 * Logging interface with debug, info and error levels, text only.
 */
namespace Torvorix.Logging
{
    public interface ILogger
    {
        void Debug(string message);

        void Info(string message);

        void Error(string message);
    }
}
