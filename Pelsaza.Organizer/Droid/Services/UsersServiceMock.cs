using Pelsaza.Organizer.Domains.Infrastructure;
using System.Threading.Tasks;

namespace Pelsaza.Organizer.Droid.Services
{
    /// <summary>
    /// Provides a service for mocking online session.
    /// </summary>
    public class UsersServiceMock : IUsersService
    {
        /// <summary>
        /// Provides a token which confirms the user is logged in.
        /// </summary>
        /// <param name="email">The email address used as username</param>
        /// <param name="password">The password in plain text</param>
        public Task<string> GetLoginToken(string email, string password)
        {
            // Null or empty credentials return a null token up front, so the comparison below
            // never calls ToLowerInvariant on null.
            if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password)) {
                return Task.FromResult<string>(null);
            }
            // Both values are compared after lowercasing, so "DEMO" also matches; any other pair
            // yields a null token rather than an exception.
            return Task.FromResult(email.ToLowerInvariant() == "demo" && password.ToLowerInvariant() == "12345" ? "secret-token" : null);
        }
    }
}
