/*
 * Stands in for the client service with fixed data after simulated delays: fetching yields two
 * hard-coded clients, and saving returns a new identifier without storing anything.
 */
using Pelsaza.Organizer.Domains;
using Pelsaza.Organizer.Models;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Pelsaza.Organizer.Mock
{
    /// <summary>
    /// Provides a static mock for the clients service
    /// </summary>
    public class ClientServiceMock : IClientService
    {
        public async Task<List<Client>> FetchMyClients()
        {
            await Task.Delay(500);

            // Ids are new GUIDs on every call, so the same client gets a different Id on each
            // fetch.
            return new List<Client>()
            {
                 new Client{ Email = "ipetrov@mail.example", Id = Guid.NewGuid().ToString(), Name = "Иван Петров ERP", Phone="0000-000-001"},
                 new Client{ Email = "pivanov@mail.example", Id = Guid.NewGuid().ToString(), Name = "Петър Иванов ERP", Phone="0000 00 00 02"},
            };
        }

        public async Task<string> SaveClient(Client client)
        {
            await Task.Delay(1000);
            return Guid.NewGuid().ToString();
        }
    }
}
