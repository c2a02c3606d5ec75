/*
 * Creates offers and lists a client's offers through the shared HTTP client. CreateRealEstate
 * copies the fields of a RealEstate into an OfferDto, posts it to SaveOffer and returns the new
 * offer id. FetchRealEstatesForClient fills the client id into the RealEstateForClient template
 * and deserializes the reply.
 */
using Pelsaza.Organizer.Domains;
using Pelsaza.Organizer.Domains.Infrastructure;
using Pelsaza.Organizer.Models;
using Pelsaza.Organizer.Models.Api;
using Pelsaza.Organizer.Models.Dto;
using Pelsaza.Organizer.WebService;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Pelsaza.Organizer.Services
{
  public class RealEstateService : BaseHttpService, IRealEstateService
  {
    public RealEstateService(IConfigurationService configurationManager, IHttpClientService httpClientService, string token) : base(configurationManager, httpClientService, token)
    {
    }

    public async Task<string> CreateRealEstate(RealEstate realEstate)
    {
      var endpoint = ConfigurationManager.Endpoints.SaveOffer;
      var requestUri = BaseAddress + endpoint;
      // OfferType and Visibility must be set, because their fields are read directly. Client may
      // be null, in which case a null client id is sent.
      var dto = new OfferDto
      {
        OfferType = new Nomenclature
        {
          Id = realEstate.OfferType.Id,
          Name = realEstate.OfferType.Name,
        },
        Visibility = new Nomenclature
        {
          Id = realEstate.Visibility.Id,
          Name = realEstate.Visibility.Name,
        },
        Title = realEstate.Title,
        Description = realEstate.Description,
        Client = new ClientDto
        {
          Id = realEstate.Client?.Id
        },
        Type = realEstate.Type
      };

      var response = await HttpClientService.MakeRequestAsync<OfferResponse>(HttpMethod.Post, requestUri, dto);
      // Returns null when the request fails or the body is empty or unreadable, so callers must
      // check the result before using the id.
      return response?.OfferId;
    }

    public async Task<List<RealEstate>> FetchRealEstatesForClient(string clientId)
    {
      // For example, clientId "42" gives "/Clients/42/Offers" under the production template. The
      // id is inserted as given. A failure returns null rather than an empty list.
      var endpoint = string.Format(ConfigurationManager.Endpoints.RealEstateForClient, clientId);
      var requestUri = BaseAddress + endpoint;
      return await HttpClientService.MakeRequestAsync<List<RealEstate>>(HttpMethod.Get, requestUri);
    }
  }
}
