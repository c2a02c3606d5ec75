using Pelsaza.Organizer.Domains.Infrastructure;
using Pelsaza.Organizer.Models;
using System.Threading.Tasks;

namespace Pelsaza.Organizer.Mock
{
    /// <summary>
    /// Provides mock service for handling notes.
    /// </summary>
    public class NotesServiceMock : INotesService
    {
        /// <summary>
        /// The note is ignored; only a one second delay is simulated.
        /// </summary>
        public async Task SaveAsync(Note note)
        {
            await Task.Delay(1000);
        }
    }
}
