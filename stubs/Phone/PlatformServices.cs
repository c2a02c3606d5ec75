// Stand-in for Xamarin.Forms' Android platform services: the device's screen, fonts and timers,
// with main-thread calls and timer ticks posted to the phone's main thread and opened addresses recorded.
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace StandInPhone
{
    internal sealed class PlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => !Phone.Main.IsCurrent;

        /// <summary>
        /// Always Light in this stub, while Xamarin.Forms on Android reports the device's current
        /// theme.
        /// </summary>
        public OSAppTheme RequestedTheme => OSAppTheme.Light;

        public string RuntimePlatform => Device.Android;

        public void BeginInvokeOnMainThread(Action action) => Phone.Main.Post(_ => action(), null);

        public Ticker CreateTicker() => new TimerTicker();

        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        public string GetHash(string input) => GetMD5Hash(input);

        public string GetMD5Hash(string input) =>
            string.Concat(MD5.HashData(Encoding.UTF8.GetBytes(input)).Select(b => b.ToString("x2")));

        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10,
            NamedSize.Small => 12,
            NamedSize.Medium => 17,
            NamedSize.Large => 22,
            NamedSize.Header => 20,
            NamedSize.Title => 24,
            NamedSize.Subtitle => 18,
            NamedSize.Caption => 12,
            _ => 14,
        };

        public Color GetNamedColor(string name) => Color.Default;

        public async Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken)
        {
            using var client = new HttpClient();
            return new MemoryStream(await client.GetByteArrayAsync(uri, cancellationToken));
        }

        /// <summary>
        /// Throws in this stub, where Xamarin.Forms on Android returns the app's isolated storage.
        /// </summary>
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException("No isolated storage on the stand-in phone.");

        /// <summary>
        /// Only records the address here; Xamarin.Forms on Android starts an activity to open it.
        /// </summary>
        public void OpenUriAction(Uri uri) => Phone.OpenedUris.Add(uri);

        public void QuitApplication() => Phone.HasQuit = true;

        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Timer timer = null;
            timer = new Timer(_ => Phone.Main.Post(__ =>
            {
                if (callback())
                {
                    timer.Change(interval, Timeout.InfiniteTimeSpan);
                }
                else
                {
                    timer.Dispose();
                }
            }, null), null, interval, Timeout.InfiniteTimeSpan);
        }

        /// <summary>
        /// A rough size for text and controls, as the platform's measuring would give.
        /// </summary>
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint)
        {
            double Fit(double width) => double.IsInfinity(widthConstraint) ? width : Math.Min(width, widthConstraint);
            switch (view)
            {
                case Label label:
                    var fontSize = label.FontSize > 0 ? label.FontSize : 14;
                    var textWidth = (label.Text ?? label.FormattedText?.ToString() ?? string.Empty).Length * fontSize * 0.55;
                    var width = Fit(textWidth);
                    var lines = width > 0 ? Math.Max(1, Math.Ceiling(textWidth / width)) : 1;
                    return new SizeRequest(new Size(width, lines * fontSize * 1.3));
                case Button button:
                    return new SizeRequest(new Size(Fit((button.Text ?? string.Empty).Length * 9 + 32), 44));
                case InputView _:
                case Picker _:
                    return new SizeRequest(new Size(Fit(200), 44));
                case ActivityIndicator _:
                case Switch _:
                    return new SizeRequest(new Size(40, 40));
                default:
                    return new SizeRequest(new Size(Fit(double.IsInfinity(widthConstraint) ? 100 : widthConstraint),
                        double.IsInfinity(heightConstraint) ? 100 : heightConstraint));
            }
        }

        private sealed class TimerTicker : Ticker
        {
            private Timer timer;

            /// <summary>
            /// Ticks every 16 ms from a thread-pool timer posted to the main thread, unlike
            /// Xamarin.Forms on Android, whose ticker follows the platform's animation frames.
            /// </summary>
            protected override void EnableTimer() => timer = new Timer(_ => Phone.Main.Post(__ => SendSignals(), null), null, 16, 16);

            protected override void DisableTimer()
            {
                timer?.Dispose();
                timer = null;
            }
        }
    }

    internal sealed class PhoneDeviceInfo : DeviceInfo
    {
        public override Size PixelScreenSize => new Size(Phone.ScreenWidth * ScalingFactor, Phone.ScreenHeight * ScalingFactor);

        public override Size ScaledScreenSize => new Size(Phone.ScreenWidth, Phone.ScreenHeight);

        public override double ScalingFactor => Phone.Density;
    }

    internal sealed class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
