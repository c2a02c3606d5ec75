/*
 * Uses the same relative paths as the production set, with a plain-HTTP base address passed
 * through OrganizerHost.Apply, an empty SignIn and certificate validation skipped.
 */
using Pelsaza.Organizer.Domains;
using Pelsaza.Organizer.Models;

namespace Pelsaza.Organizer.Services.Configurations
{
  public class StagingConfigurationService : IConfigurationService
  {
    public Endpoints Endpoints => new Endpoints
    {
      BaseAddress = OrganizerHost.Apply("http://api.staging.example/api/v1"),
      Nomenclatures = "/Nomenclatures/{0}",
      Login = "/Authentication",
      SignIn = "",
      Clients = "/Clients",
      SaveOffer = "/Offers",
      SaveNote = "/Notes",
      SaveEvent = "/Events",
      SaveImages = "/Attachments",
      SpeechToText = "/SpeechToText",
      RealEstateForClient = "/Clients/{0}/Offers"
    };

    public int HttpRequestTimeout => 10;
    public bool SkipCertificateValidation => true;
  }
}
