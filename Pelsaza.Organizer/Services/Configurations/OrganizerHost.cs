using System;

namespace Pelsaza.Organizer.Services.Configurations
{
  /// <summary>
  /// The environment variable ORGANIZER_HOST (such as http://127.0.0.1:5080), when set, takes the
  /// place of an address's scheme and host; unset, addresses stay as named.
  /// </summary>
  public static class OrganizerHost
  {
    public const string Variable = "ORGANIZER_HOST";

    public static string Apply(string address)
    {
      var host = Environment.GetEnvironmentVariable(Variable);
      if (string.IsNullOrEmpty(host) || string.IsNullOrEmpty(address))
      {
        return address;
      }

      var uri = new Uri(address);
      return host.TrimEnd('/') + uri.PathAndQuery;
    }
  }
}
