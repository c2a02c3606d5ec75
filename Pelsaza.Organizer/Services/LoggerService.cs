/*
 * Forwards error and information messages to Serilog's static Log, so output goes wherever that
 * logger was configured.
 */
using Pelsaza.Organizer.Domains;
using Serilog;

namespace Pelsaza.Organizer.Services
{
  public class LoggerService : ILoggerService
  {
    public void Error(string message)
    {
      Log.Error(message);
    }

    public void Information(string message)
    {
      Log.Information(message);
    }
  }
}
