using Pelsaza.Organizer.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Pelsaza.Organizer.Domains
{
    public interface IClientService
    {
        Task<List<Client>> FetchMyClients();

        /// <summary>
        /// Saves the client with its first offer and returns the client's Id.
        /// </summary>
        Task<string> SaveClient(Client client);
    }
}
