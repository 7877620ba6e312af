/*
 * Single-method sink for plain-text log messages.
 */
namespace BelbeVia.Infrastructure
{
    public interface ILoggerService
    {
        void Log(string message);
    }
}
