// Stand-in for Xamarin.Essentials' SecureStorage, whose package version throws off a device. It
// keeps the phone's values in securestorage.json in the folder the phone names (its app data
// folder), read at start and written on each change, so that they outlast a start, as on a phone.
// Its calls complete at once.
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Xamarin.Essentials
{
    public static class SecureStorage
    {
        private static readonly object Gate = new object();
        private static Dictionary<string, string> values = new Dictionary<string, string>();
        private static string path;

        /// <summary>
        /// The phone keeps its values in this folder; those kept there before are read now.
        /// </summary>
        public static void KeepIn(string folder)
        {
            lock (Gate)
            {
                path = Path.Combine(folder, "securestorage.json");
                values = File.Exists(path)
                    ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path))
                    : new Dictionary<string, string>();
            }
        }

        public static Task<string> GetAsync(string key)
        {
            lock (Gate)
            {
                values.TryGetValue(key, out var value);
                return Task.FromResult(value);
            }
        }

        public static Task SetAsync(string key, string value)
        {
            lock (Gate)
            {
                values[key] = value;
                Save();
                return Task.CompletedTask;
            }
        }

        public static bool Remove(string key)
        {
            lock (Gate)
            {
                if (!values.Remove(key))
                {
                    return false;
                }

                Save();
                return true;
            }
        }

        private static void Save()
        {
            if (path != null)
            {
                File.WriteAllText(path, JsonConvert.SerializeObject(values));
            }
        }
    }
}
