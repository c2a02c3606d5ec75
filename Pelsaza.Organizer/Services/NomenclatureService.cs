/*
 * Loads lookup lists for offers. Offer types and real-estate types come from the server by filling
 * the Nomenclatures path template with a type key. The visibility list is a fixed local set.
 */
using Pelsaza.Organizer.Domains;
using Pelsaza.Organizer.Domains.Infrastructure;
using Pelsaza.Organizer.Models;
using Pelsaza.Organizer.Models.Enum;
using Pelsaza.Organizer.WebService;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Pelsaza.Organizer.Services
{
  public class NomenclatureService : BaseHttpService, INomenclatureService
  {
    public NomenclatureService(IConfigurationService configurationManager, IHttpClientService httpClientService, string token) : base(configurationManager, httpClientService, token)
    {
    }

    public async Task<IEnumerable<Nomenclature>> GetOfferTypesAsync()
    {
      // With the production template, the key replaces {0}, giving BaseAddress +
      // "/Nomenclatures/<key>". A failed request returns null, not an empty list.
      var endpoint = string.Format(ConfigurationManager.Endpoints.Nomenclatures, NomenclatureTypes.OfferTypes);
      var requestUri = BaseAddress + endpoint;
      return await HttpClientService.MakeRequestAsync<List<Nomenclature>>(HttpMethod.Get, requestUri);
    }

    /// <summary>
    /// Runs synchronously and makes no request. Each call returns a new list holding the same three
    /// entries.
    /// </summary>
    public IEnumerable<Nomenclature> GetOfferVisibilityTypesAsync()
    {
      return new List<Nomenclature>
      {
        new Nomenclature{Id = "vk9Vi5VDsCL2wfvzao_NKjiL3PTSUnFo07ql45Gv4NRiNKMp1D_5AQ",Name = "Скрита"},
        new Nomenclature{Id = "gsbimLmI29b2wfvzao_NKjiL3PTSUnFo07ql45Gv4NRiNKMp1D_5AQ",Name = "В агенция"},
        new Nomenclature{Id = "1cu0bXSV72v2wfvzao_NKjiL3PTSUnFo07ql45Gv4NRiNKMp1D_5AQ",Name = "Публчна"}
      };
    }

    public async Task<IEnumerable<Nomenclature>> GetRealEstateTypesAsync()
    {
      // Same flow as GetOfferTypesAsync, with the real-estate type key filled into the template.
      // It also returns null on failure.
      var endpoint = string.Format(ConfigurationManager.Endpoints.Nomenclatures, NomenclatureTypes.RealEstateTypes);
      var requestUri = BaseAddress + endpoint;
      return await HttpClientService.MakeRequestAsync<List<Nomenclature>>(HttpMethod.Get, requestUri);
    }
  }
}
