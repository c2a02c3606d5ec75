using System.Threading.Tasks;

namespace Pelsaza.Organizer.Domains
{
    public interface INavigationService
    {
        /// <summary>
        /// Called when the API refuses the stored token.
        /// </summary>
        Task Unauthorized();
    }
}
