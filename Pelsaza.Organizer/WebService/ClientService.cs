/*
 * Lists the current user's clients and creates a new client by posting an offer that embeds the
 * client's contact details. Both go through the shared HTTP client. SaveClient returns the client
 * id that the server reports in the offer response.
 */
using Pelsaza.Organizer.Domains;
using Pelsaza.Organizer.Domains.Infrastructure;
using Pelsaza.Organizer.Models;
using Pelsaza.Organizer.Models.Api;
using Pelsaza.Organizer.Models.Dto;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Pelsaza.Organizer.WebService
{
  public class ClientService : BaseHttpService, IClientService
  {
    public ClientService(IConfigurationService configurationManager, IHttpClientService httpClientService, string token) : base(configurationManager, httpClientService, token)
    {
    }

    public async Task<List<Client>> FetchMyClients()
    {
      var endpoint = ConfigurationManager.Endpoints.Clients;
      var requestUri = BaseAddress + endpoint;
      return await HttpClientService.MakeRequestAsync<List<Client>>(HttpMethod.Get, requestUri);
    }

    public async Task<string> SaveClient(Client client)
    {
      // A client is created through the offers endpoint. The OfferDto carries the client's name,
      // phone and email without an id, and client.RealEstate and its OfferType must be set.
      var endpoint = ConfigurationManager.Endpoints.SaveOffer;
      var requestUri = BaseAddress + endpoint;
      var dto = new OfferDto
      {
        OfferType = new Nomenclature
        {
          Id = client.RealEstate.OfferType.Id,
          Name = client.RealEstate.OfferType.Name,
        },
        Title = client.RealEstate.Title,
        Description = client.RealEstate.Description,
        Client = new ClientDto
        {
          Name = client.Name,
          Phone = client.Phone,
          Email = client.Email
        },
        Type = client.RealEstate.Type
      };

      var response = await HttpClientService.MakeRequestAsync<OfferResponse>(HttpMethod.Post, requestUri, dto);
      // Reads ClientId, not OfferId, from the response. The result is null on failure.
      return response?.ClientId;
    }
  }
}
