/*
 * Saves a Note asynchronously and returns no result.
 */
using Pelsaza.Organizer.Models;
using System.Threading.Tasks;

namespace Pelsaza.Organizer.Domains.Infrastructure
{
    public interface INotesService
    {
        Task SaveAsync(Note note);
    }
}
