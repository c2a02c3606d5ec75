using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using Newtonsoft.Json.Linq;
using Pelsaza.Organizer.Models;
using Pelsaza.Organizer.Services.Configurations;
using StandInPhone;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Pelsaza.Organizer.Tests.Support
{
    /// <summary>
    /// One build mode a process (ORGANIZER_TEST_BUILD=debug, else release), set before anything
    /// touches ViewModelLocator. The release build runs against the API stand-in, started here.
    /// </summary>
    public static class TestPhone
    {
        public const string Email = "agent@organizer.example";
        public const string Password = "agent-2026";

        private static readonly object Gate = new object();
        private static bool started;

        public static bool IsDebug => Environment.GetEnvironmentVariable("ORGANIZER_TEST_BUILD") == "debug";

        public static string ApiHost { get; private set; }

        public static StringWriter ApiLog { get; } = new StringWriter();

        /// <summary>
        /// A fresh app on the phone, signed in with a token the API knows, or signed out.
        /// </summary>
        public static Page Launch(bool signedIn = true, string token = null)
        {
            Start();
            if (Phone.VisiblePage != null)
            {
                // Lets the previous app finish what it was doing before a new one starts.
                Phone.Settled(300, 3000);
            }

            SecureStorage.Remove("oauth_token");
            SecureStorage.SetAsync("accepted_terms", "true").Wait();
            if (signedIn)
            {
                SecureStorage.SetAsync("oauth_token", token ?? Token()).Wait();
            }

            App.SelectedCall = null;
            Phone.LoadApplication(() => new App(Phone.AppDataFolder));
            return Phone.VisiblePage;
        }

        /// <summary>
        /// Waits for the condition, failing with the screen when it does not come.
        /// </summary>
        public static void Until(Func<bool> condition, string what = null, int milliseconds = 10000)
        {
            for (var waited = 0; !condition(); waited += 25)
            {
                if (waited > milliseconds)
                {
                    throw new Xunit.Sdk.XunitException($"Gave up waiting for {what ?? "the condition"}.\n{Phone.Describe()}\n{string.Join("\n", Phone.Dialogs.TakeLast(4))}");
                }

                Thread.Sleep(25);
            }
        }

        public static T UntilVisible<T>() where T : Page
        {
            Until(() => Phone.VisiblePage is T, typeof(T).Name);
            return (T)Phone.VisiblePage;
        }

        /// <summary>
        /// Waits for the open dialog showing the message, and answers it with the button.
        /// </summary>
        public static Dialog Answer(string message, string button)
        {
            Until(() => Phone.OpenDialog?.Message == message || Phone.OpenDialog?.Title == message, $"the dialog \"{message}\"");
            var dialog = Phone.OpenDialog;
            Phone.Answer(button);
            return dialog;
        }

        public static void WriteCallLog(params CallLogItem[] items)
        {
            Start();
            File.WriteAllText(Path.Combine(Phone.AppDataFolder, "calllog.json"), Newtonsoft.Json.JsonConvert.SerializeObject(items));
        }

        /// <summary>
        /// The JSON lines the API stand-in printed for the records of that kind.
        /// </summary>
        public static JObject[] Stored(string kind)
        {
            lock (ApiLog)
            {
                return ApiLog.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries)
                    .Select(JObject.Parse).Where(r => (string)r["Stored"] == kind).Select(r => (JObject)r["Record"]).ToArray();
            }
        }

        /// <summary>
        /// A token the API issued for the user (in the debug build, the mock's token).
        /// </summary>
        public static string Token(string email = Email, string password = Password)
        {
            if (IsDebug)
            {
                return "secret-token";
            }

            using var client = new HttpClient();
            var response = client.PostAsync(ApiHost + "/api/v1/Authentication",
                new StringContent($"{{\"Username\":\"{email}\",\"Password\":\"{password}\"}}", System.Text.Encoding.UTF8, "application/json")).Result;
            return ((string)JObject.Parse(response.Content.ReadAsStringAsync().Result)["Token"]).Replace("Bearer ", string.Empty);
        }

        private static void Start()
        {
            lock (Gate)
            {
                if (started)
                {
                    return;
                }

                started = true;
                var folder = Directory.CreateTempSubdirectory("pelsaza-tests-").FullName;
                Phone.Start(Path.Combine(folder, "app"));
                if (IsDebug)
                {
                    App.CurrentBuild = Constants.DebugBuild;
                    return;
                }

                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                var port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
                ApiHost = $"http://127.0.0.1:{port}";
                StandInApi.Server.Build(ApiHost, Path.Combine(folder, "api-files"), TextWriter.Synchronized(ApiLog)).StartAsync().Wait();
                Environment.SetEnvironmentVariable(OrganizerHost.Variable, ApiHost);
            }
        }
    }

    /// <summary>
    /// A test of the release build, against the API stand-in.
    /// </summary>
    public sealed class ReleaseFactAttribute : FactAttribute
    {
        public ReleaseFactAttribute()
        {
            if (TestPhone.IsDebug)
            {
                Skip = "release build only";
            }
        }
    }

    /// <summary>
    /// A test of the debug build on the app's own mocks; run with ORGANIZER_TEST_BUILD=debug.
    /// </summary>
    public sealed class DebugFactAttribute : FactAttribute
    {
        public DebugFactAttribute()
        {
            if (!TestPhone.IsDebug)
            {
                Skip = "debug build only (ORGANIZER_TEST_BUILD=debug)";
            }
        }
    }
}
