/*
 * Common base for the API services. It keeps the configuration, the shared HTTP client and the
 * token, and reads BaseAddress once at construction.
 */
using Pelsaza.Organizer.Domains;
using Pelsaza.Organizer.Domains.Infrastructure;
using System.Security.Cryptography.X509Certificates;

namespace Pelsaza.Organizer.WebService
{
  public abstract class BaseHttpService
  {
    protected readonly IConfigurationService ConfigurationManager;
    protected readonly IHttpClientService HttpClientService;
    protected readonly string BaseAddress;
    protected readonly string Token;

    protected BaseHttpService(IConfigurationService configurationManager, IHttpClientService httpClientService, string token)
    {
      ConfigurationManager = configurationManager;
      HttpClientService = httpClientService;
      Token = token;
      // Sets the bearer header on the HTTP client, so every service sharing that client sends it
      // from then on.
      HttpClientService.ApplyTokenAuthorization(token);

      BaseAddress = configurationManager.Endpoints.BaseAddress;
    }
  }
}
