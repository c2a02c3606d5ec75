using System.Threading.Tasks;

namespace Pelsaza.Organizer.Domains.Infrastructure
{
    public interface IUsersService
    {
        /// <summary>
        /// Null or empty when the credentials are refused.
        /// </summary>
        Task<string> GetLoginToken(string email, string password);
    }
}
