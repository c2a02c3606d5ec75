/*
 * Logs a user in by posting the credentials, with a fixed client type, to the Login endpoint and
 * returning the token from the reply. When the configuration has a SignIn URL, the same
 * credentials are also posted there, and that reply is discarded.
 */
using Pelsaza.Organizer.Domains;
using Pelsaza.Organizer.Domains.Infrastructure;
using Pelsaza.Organizer.Models.Api;
using Pelsaza.Organizer.WebService;
using System.Net.Http;
using System.Threading.Tasks;

namespace Pelsaza.Organizer.Services
{
  public class UsersService : BaseHttpService, IUsersService
  {
    public UsersService(IConfigurationService configurationManager, IHttpClientService httpClientService, string token) : base(configurationManager, httpClientService, token)
    {
    }

    public async Task<string> GetLoginToken(string email, string password)
    {
      var clientType = "MobileClient";
      var endpoint = ConfigurationManager.Endpoints.Login;
      var requestUri = BaseAddress + endpoint;
      var result = await HttpClientService.MakeRequestAsync<LoginResponse>(
        HttpMethod.Post,
        requestUri,
        new
        {
          Username = email,
          Password = password,
          ClientType = clientType
        });

      // This step runs even when the login request failed, and its result is not checked.
      if (!string.IsNullOrEmpty(ConfigurationManager.Endpoints.SignIn))
      {
        await HttpClientService.MakeRequestAsync<HttpResponseMessage>(
                   HttpMethod.Post,
                   ConfigurationManager.Endpoints.SignIn,
                   new
                   {
                     Email = email,
                     Password = password
                   });
      }

      // Strips the "Bearer " prefix, so "Bearer abc" becomes "abc". The value then suits
      // ApplyTokenAuthorization, which adds the scheme itself. The result is null if login failed.
      return result?.Token?.Replace("Bearer ", string.Empty);
    }
  }
}
