/*
 * Wraps one HttpClient that has a cookie container and a bearer header, and turns each request
 * into a typed result. GetResponseAsync builds the message, attaching JSON or multipart content
 * for methods that carry a body, and returns null when sending throws. MakeRequestAsync then
 * deserializes a successful body, removes the stored token and notifies navigation on 401, and
 * logs other failures. Send and parse failures come back as default(TResult) rather than as
 * exceptions.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Pelsaza.Organizer.Domains;
using Pelsaza.Organizer.Domains.Infrastructure;
using Newtonsoft.Json;
using Xamarin.Essentials;

namespace Pelsaza.Organizer.WebService
{
  public class HttpClientService : IHttpClientService
  {
    private const string ContentType = @"application/json";
    private readonly IConfigurationService configurationManager;
    private readonly ILoggerService loggerService;
    private readonly INavigationService navigationService;
    /// <summary>
    /// A single client serves this object's lifetime, so its default headers and cookies are shared
    /// by every request it makes.
    /// </summary>
    private readonly HttpClient httpClient;
    private readonly CookieContainer cookieContainer;

    /// <summary>
    /// HttpMethod compares by method name, so any PATCH instance gets a body in GetResponseAsync.
    /// </summary>
    public HttpMethod HttpPatch { get; } = new HttpMethod("PATCH");

    public HttpClientService(IConfigurationService configurationManager, INavigationService navigationService, ILoggerService loggerService)
    {
      this.configurationManager = configurationManager;
      this.loggerService = loggerService;
      this.navigationService = navigationService;

      cookieContainer = new CookieContainer();

      var clientHandler = new HttpClientHandler
      {
        UseCookies = true,
        AllowAutoRedirect = true,
        CookieContainer = cookieContainer

      };

      httpClient = new HttpClient(clientHandler)
      {
        Timeout = TimeSpan.FromMinutes(configurationManager.HttpRequestTimeout)
      };
      httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(ContentType));
    }

    public IConfigurationService ConfigurationManager => configurationManager;

    public CookieContainer Cookies => cookieContainer;

    public void ApplyTokenAuthorization(string token)
    {
      // A null or empty token is ignored rather than clearing the header, so an earlier token
      // stays in use.
      if (!string.IsNullOrEmpty(token))
      {
        httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
      }
    }

    public async Task<TResult> MakeRequestAsync<TResult>(HttpMethod httpMethod, string requestUri, object data = null, bool isMultipart = false)
    {
      // The response is disposed when this method returns, so its body must be read before then.
      using var response = await GetResponseAsync(httpMethod, requestUri, data, isMultipart);

      TResult result = default;
      // Null means sending threw, either a timeout or another error, and GetResponseAsync has
      // already logged it.
      if (response == null)
      {
        return result;
      }

      if (response.IsSuccessStatusCode)
      {
        var content = await response.Content.ReadAsStringAsync();
        // An empty success body, such as a 204, yields default: null for reference types and false
        // for bool.
        if (string.IsNullOrEmpty(content))
        {
          return result;
        }

        try
        {
          // If the JSON does not match TResult, the error is logged and default is returned.
          result = JsonConvert.DeserializeObject<TResult>(content);
        }
        catch (Exception ex)
        {
          loggerService.Error($"Call to {requestUri} -- {response.ReasonPhrase} threw an error: {ex.Message} {Environment.NewLine} {ex.StackTrace}");
        }
      }
      else if (response.StatusCode == HttpStatusCode.Unauthorized)
      {
        // Removes the token stored under "oauth_token" and lets navigation react. The
        // Authorization header already set on httpClient is not cleared here.
        SecureStorage.Remove("oauth_token");

        await navigationService.Unauthorized();
        loggerService.Information("401 - removing oauth_token");
      }
      else
      {
        loggerService.Information($"Call to {requestUri} -- {response.ReasonPhrase} + status {response.StatusCode}");
      }

      return result;
    }

    private async Task<HttpResponseMessage> GetResponseAsync(HttpMethod httpMethod, string requestUri, object data = null, bool isMultipart = false)
    {
      HttpResponseMessage result;
      using var request = new HttpRequestMessage(httpMethod, requestUri);

      // GET and other methods send no body even when data is given. For methods that carry a body,
      // null data is serialized as an empty JSON string.
      if (httpMethod == HttpMethod.Post || httpMethod == HttpMethod.Put || httpMethod == HttpMethod.Delete || httpMethod == HttpPatch)
      {
        if (isMultipart)
        {
          // If isMultipart is set but data is not MultipartFormDataContent, the cast throws
          // outside the try block below. The content is disposed together with the request.
          request.Content = (MultipartFormDataContent)data;
        }
        else
        {
          var json = JsonConvert.SerializeObject(data ?? string.Empty);
          request.Content = new StringContent(json, Encoding.UTF8, ContentType);
        }
      }

      try
      {
        result = await httpClient.SendAsync(request);
      }
      catch (TaskCanceledException)
      {
        loggerService.Error($"Call to {requestUri} timed out.");
        result = null;
      }
      catch (Exception e)
      {
        loggerService.Error(e.Message);
        result = null;
      }

      return result;
    }
  }
}
