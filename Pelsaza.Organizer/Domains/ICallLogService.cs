using Pelsaza.Organizer.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Pelsaza.Organizer.Domains
{
    /// <summary>
    /// The phone's call log; the platform head registers it in DependencyService.
    /// </summary>
    public interface ICallLogService
    {
        Task<List<CallLogItem>> GetCallLogAsync();
    }
}
