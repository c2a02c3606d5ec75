/*
 * Simulates the real-estate service: after half a second it returns thirty generated listings for
 * any client id, and creation returns a fresh GUID without storing the estate.
 */
using Pelsaza.Organizer.Domains;
using Pelsaza.Organizer.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Pelsaza.Organizer.Mock
{
    public class RealEstateServiceMock : IRealEstateService
    {
        public async Task<List<RealEstate>> FetchRealEstatesForClient(string clientId)
        {
            await Task.Delay(500);

            var estates = new List<RealEstate>();
            for (int i = 0; i < 30; i++)
            {
                // The interpolation appends a literal 1 to the index, so i = 0 gives "№01" and i =
                // 12 gives "№121"; the offer and type reuse the nomenclature mock's Ids.
                estates.Add(new RealEstate
                {
                    Id = Guid.NewGuid().ToString(),
                    Description = "бул Андрей Ляпчев №" + $"{i}{1}",
                    OfferType = new Nomenclature { Id = "2", Name = "Продава" },
                    Type = new List<Nomenclature> { new Nomenclature { Id = "6", Name = "Ателие" } },
                });
            }
            return estates;
        }

        public async Task<string> CreateRealEstate(RealEstate realEstate)
        {
            await Task.Delay(500);
            return Guid.NewGuid().ToString();
        }
    }
}
