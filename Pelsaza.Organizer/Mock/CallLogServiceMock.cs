using Pelsaza.Organizer.Domains;
using Pelsaza.Organizer.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Pelsaza.Organizer.Mock
{
    /// <summary>
    /// Provides a mock service that represents a log of recent calls
    /// </summary>
    public class CallLogServiceMock : ICallLogService
    {
        /// <summary>
        /// Provides a mock log of recent calls
        /// </summary>
        public Task<List<CallLogItem>> GetCallLogAsync()
        {
            // Three fixed entries, returned without delay; the phone numbers are short and not
            // real numbers.
            return Task.FromResult(new List<CallLogItem>
            {
                new CallLogItem {
                    // An entry with an empty display name and a bare number, so callers can see
                    // how an unnamed caller is shown.
                    DisplayName = string.Empty,
                    Phone = "1111",
                },
                new CallLogItem {
                    DisplayName = "Test 222",
                    Phone = "222",
                },
                new CallLogItem {
                    DisplayName = "Test 333",
                    Phone = "333",
                },
            });
        }
    }
}
