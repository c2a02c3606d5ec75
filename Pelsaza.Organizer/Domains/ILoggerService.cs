/*
 * Logging at two levels, errors and information, as plain text.
 */
namespace Pelsaza.Organizer.Domains
{
    public interface ILoggerService
    {
        void Error(string message);

        void Information(string message);
    }
}
