/*
 * Settings the HTTP layer reads: API endpoints, request timeout, and whether to skip certificate
 * checks.
 */
using Pelsaza.Organizer.Models;

namespace Pelsaza.Organizer.Domains
{
    public interface IConfigurationService
    {
        Endpoints Endpoints { get; }

        /// <summary>
        /// In minutes.
        /// </summary>
        int HttpRequestTimeout { get; }

        bool SkipCertificateValidation { get; }
    }
}
