using Pelsaza.Organizer.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Pelsaza.Organizer.Domains
{
    public interface IRealEstateService
    {
        Task<List<RealEstate>> FetchRealEstatesForClient(string clientId);

        /// <summary>
        /// Creates the offer for realEstate.Client and returns the offer's Id.
        /// </summary>
        Task<string> CreateRealEstate(RealEstate realEstate);
    }
}
