/*
 * Keeps clients in an in-memory list seeded with six sample entries, and implements the data-store
 * interface over it with async methods that complete at once. Lookups, updates and deletes all
 * match on the Id string, and nothing is persisted.
 */
using Pelsaza.Organizer.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Pelsaza.Organizer.Services
{
    public class MockDataStore : IDataStore<Client>
    {
        /// <summary>
        /// Backing list shared by every method; GetItemsAsync hands out this same instance, so
        /// callers see later adds and removals through it.
        /// </summary>
        List<Client> items;

        public MockDataStore()
        {
            items = new List<Client>
            {
                new Client { Id = Guid.NewGuid().ToString(), Name = "First item", Phone = "This is an item description." },
                new Client { Id = Guid.NewGuid().ToString(), Name = "Second item", Phone = "This is an item description." },
                new Client { Id = Guid.NewGuid().ToString(), Name = "Third item", Phone = "This is an item description." },
                new Client { Id = Guid.NewGuid().ToString(), Name = "Fourth item", Phone = "This is an item description." },
                new Client { Id = Guid.NewGuid().ToString(), Name = "Fifth item", Phone = "This is an item description." },
                new Client { Id = Guid.NewGuid().ToString(), Name = "Sixth item", Phone = "This is an item description." }
            };
        }

        public async Task<bool> AddItemAsync(Client item)
        {
            items.Add(item);

            return await Task.FromResult(true);
        }

        public async Task<bool> UpdateItemAsync(Client item)
        {
            // If no client has this Id, oldItem is null, nothing is removed and the item is simply
            // appended, so updating an unknown Id acts as an add.
            var oldItem = items.Where((Client arg) => arg.Id == item.Id).FirstOrDefault();
            items.Remove(oldItem);
            items.Add(item);

            return await Task.FromResult(true);
        }

        public async Task<bool> DeleteItemAsync(string id)
        {
            // An unknown id also yields null here, and the call still reports true.
            var oldItem = items.Where((Client arg) => arg.Id == id).FirstOrDefault();
            items.Remove(oldItem);

            return await Task.FromResult(true);
        }

        public async Task<Client> GetItemAsync(string id)
        {
            return await Task.FromResult(items.FirstOrDefault(s => s.Id == id));
        }

        public async Task<IEnumerable<Client>> GetItemsAsync(bool forceRefresh = false)
        {
            return await Task.FromResult(items);
        }
    }
}
