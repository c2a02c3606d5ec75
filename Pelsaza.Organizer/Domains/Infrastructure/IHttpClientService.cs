using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace Pelsaza.Organizer.Domains.Infrastructure
{
    public interface IHttpClientService
    {
        /// <summary>
        /// The cookies of the API's session, such as the one the sign-in call opens.
        /// </summary>
        CookieContainer Cookies { get; }

        void ApplyTokenAuthorization(string token);

        Task<TResult> MakeRequestAsync<TResult>(HttpMethod httpMethod, string requestUri, object data = null, bool isMultipart = false);
    }
}
