/*
 * Covers two small pieces: the in-memory client store behind IDataStore, and GradientLayout's
 * parsing of a comma-separated colour list.
 */
using System.Linq;
using System.Threading.Tasks;
using Pelsaza.Organizer.Models;
using Pelsaza.Organizer.Services;
using Pelsaza.Organizer.Views.Common;
using Xunit;

namespace Pelsaza.Organizer.Tests
{
    public class SmallJobsTests
    {
        [Fact]
        public async Task MockDataStoreKeepsClientsInMemory()
        {
            IDataStore<Client> store = new MockDataStore();
            var first = (await store.GetItemsAsync()).First();

            await store.AddItemAsync(new Client { Id = "new", Name = "Нов" });
            await store.UpdateItemAsync(new Client { Id = first.Id, Name = "Променен" });
            var items = (await store.GetItemsAsync()).ToList();
            // The store starts with six clients, so one add makes seven. The test expects the
            // updated client at the end of the list.
            Assert.Equal(7, items.Count);
            Assert.Equal("Променен", items.Last().Name);
            Assert.Equal("Нов", (await store.GetItemAsync("new")).Name);

            await store.DeleteItemAsync("new");
            // Deleting an unknown id must not throw and must leave the count unchanged.
            await store.DeleteItemAsync("unknown");
            Assert.Null(await store.GetItemAsync("new"));
            Assert.Equal(6, (await store.GetItemsAsync()).Count());
        }

        [Fact]
        public void GradientLayoutKeepsTheFirstColourOpaqueAndHalvesTheRest()
        {
            // Spaces around the commas are allowed. Alpha is 1 for the first colour and 0.5 for
            // each one after it.
            var colors = new GradientLayout { ColorsList = "#FF0000, #0000FF,#00FF00" }.Colors;

            Assert.Equal(3, colors.Length);
            Assert.Equal(1, colors[0].A);
            Assert.Equal(1, colors[0].R);
            Assert.Equal(0.5, colors[1].A, 3);
            Assert.Equal(1, colors[1].B);
            Assert.Equal(0.5, colors[2].A, 3);
        }
    }
}
