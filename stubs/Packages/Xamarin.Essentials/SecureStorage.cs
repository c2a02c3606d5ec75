// Stand-in for Xamarin.Essentials' SecureStorage, whose package version throws off a device. It
// keeps the phone's values in memory for as long as the process runs.
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        private static readonly ConcurrentDictionary<string, string> Values = new ConcurrentDictionary<string, string>();

        public static Task<string> GetAsync(string key)
        {
            Values.TryGetValue(key, out var value);
            return Task.FromResult(value);
        }

        public static Task SetAsync(string key, string value)
        {
            Values[key] = value;
            return Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            return Values.TryRemove(key, out _);
        }
    }
}
