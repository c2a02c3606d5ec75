/*
 * Supplies endpoint paths, a timeout and a certificate flag for an environment whose relative
 * paths all end in /test; services append the relative paths to BaseAddress and fill any {0} with
 * string.Format.
 */
using Pelsaza.Organizer.Domains;
using Pelsaza.Organizer.Models;

namespace Pelsaza.Organizer.Services.Configurations
{
  public class ConfigurationService : IConfigurationService
  {
    /// <summary>
    /// Each read builds a new Endpoints object. The empty SignIn makes UsersService skip its second
    /// request after login.
    /// </summary>
    public Endpoints Endpoints => new Endpoints
    {
      BaseAddress = "http://203.0.113.10/api",
      Nomenclatures = "/Nomenclatures/{0}/test",
      Login = "/Authentication/test",
      SignIn = "",
      Clients = "/Clients/test",
      SaveOffer = "/Offers/test",
      SaveNote = "/Notes/test",
      SaveEvent = "/Events/test",
      SaveImages = "/Attachments/test",
      SpeechToText = "/SpeechToText/test",
      RealEstateForClient = "/Clients/{0}/Offers/test"
    };

    /// <summary>
    /// HttpClientService reads this value as minutes, so 10 gives a ten-minute request timeout.
    /// </summary>
    public int HttpRequestTimeout => 10;
    public bool SkipCertificateValidation => true;
  }
}
