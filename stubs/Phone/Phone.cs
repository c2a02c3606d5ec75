// The stand-in phone. It takes the place of the Android head and Xamarin.Forms' renderers: it
// registers the platform services and the devices, runs the app on its main thread (the app is
// loaded, the user acts and the screen is read there), keeps the elements on screen platform-enabled,
// lays the visible page out at the screen's size, sends Appearing and Disappearing as the visible
// page changes, and shows alerts, action sheets and Acr's dialogs until the user answers them.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pelsaza.Organizer.Domains;
using Plugin.Permissions.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace StandInPhone
{
    public sealed class Dialog
    {
        private readonly TaskCompletionSource<string> answer = new TaskCompletionSource<string>();

        internal Dialog(string kind, string title, string message, IEnumerable<string> buttons)
        {
            Kind = kind;
            Title = title;
            Message = message;
            Buttons = buttons.Where(b => b != null).ToList();
        }

        /// <summary>
        /// alert, confirm, prompt or sheet.
        /// </summary>
        public string Kind { get; }
        public string Title { get; }
        public string Message { get; }
        public IReadOnlyList<string> Buttons { get; }
        public string Text { get; private set; }
        public bool IsOpen => !answer.Task.IsCompleted;

        /// <summary>
        /// The button the user pressed.
        /// </summary>
        public Task<string> Answer => answer.Task;

        internal void Close(string button, string text)
        {
            Text = text;
            answer.TrySetResult(button);
        }

        public override string ToString() =>
            $"[{Kind}] {Title} {Message} ({string.Join(" | ", Buttons)}){(IsOpen ? string.Empty : " -> " + Answer.Result)}".Replace("  ", " ");
    }

    public static partial class Phone
    {
        public const double ScreenWidth = 360;
        public const double ScreenHeight = 640;
        public const double Density = 3;

        private static readonly object Gate = new object();
        private static readonly List<Page> VisibleChain = new List<Page>();
        private static readonly HashSet<Element> Watched = new HashSet<Element>();
        private static readonly List<Dialog> ShownDialogs = new List<Dialog>();
        private static Permissions permissions;
        private static Application application;
        private static bool updating;
        private static bool updateAgain;

        internal static MainThread Main { get; private set; }

        public static string AppDataFolder { get; private set; }

        public static ConcurrentBag<Uri> OpenedUris { get; } = new ConcurrentBag<Uri>();

        public static bool HasQuit { get; internal set; }

        public static bool HasCamera { get; set; } = true;

        /// <summary>
        /// The photo file the camera or the gallery gives next; null: the user cancels.
        /// </summary>
        public static string NextPhoto { get; set; }

        public static ISet<Permission> DeniedPermissions { get; } = new HashSet<Permission>();

        /// <summary>
        /// Every dialog shown so far, oldest first.
        /// </summary>
        public static IReadOnlyList<Dialog> Dialogs
        {
            get { lock (ShownDialogs) return ShownDialogs.ToList(); }
        }

        public static Dialog OpenDialog => Dialogs.LastOrDefault(d => d.IsOpen);

        /// <summary>
        /// The page on top of the screen.
        /// </summary>
        public static Page VisiblePage => Main.Run(() => VisibleChain.LastOrDefault());

        /// <summary>
        /// Starts the phone on its app data folder, where its secure storage is kept, its main thread
        /// and its devices, as the Android head does before the app is created.
        /// </summary>
        public static void Start(string appDataFolder)
        {
            AppDataFolder = System.IO.Directory.CreateDirectory(appDataFolder).FullName;
            Xamarin.Essentials.SecureStorage.KeepIn(AppDataFolder);
            if (permissions != null)
            {
                return;
            }

            Main = new MainThread();
            Device.PlatformServices = new PlatformServices();
            Device.Info = new PhoneDeviceInfo();
            Device.SetIdiom(TargetIdiom.Phone);
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResourcesProvider());
            DependencyService.RegisterSingleton<ICallLogService>(new CallLogService());
            DependencyService.RegisterSingleton<IAudioRecorderService>(new AudioRecorderService());
            DependencyService.RegisterSingleton<IPhotoLibrary>(new PhotoLibrary());
            Plugin.Media.CrossMedia.Current = new Media();
            Plugin.Permissions.CrossPermissions.Current = permissions = new Permissions();
            Acr.UserDialogs.UserDialogs.Instance = new UserDialogs();

            MessagingCenter.Subscribe<Page, AlertArguments>(Gate, Page.AlertSignalName, (page, args) =>
            {
                var dialog = Show("alert", args.Title, args.Message, args.Accept, args.Cancel);
                dialog.Answer.ContinueWith(t => args.SetResult(t.Result == args.Accept && args.Accept != null), TaskContinuationOptions.ExecuteSynchronously);
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(Gate, Page.ActionSheetSignalName, (page, args) =>
            {
                var dialog = Show("sheet", args.Title, null, args.Buttons.Concat(new[] { args.Destruction, args.Cancel }).ToArray());
                dialog.Answer.ContinueWith(t => args.SetResult(t.Result), TaskContinuationOptions.ExecuteSynchronously);
            });
        }

        /// <summary>
        /// Creates the app on the main thread and shows it, as the Android head's OnCreate and
        /// LoadApplication do.
        /// </summary>
        public static void LoadApplication(Func<Application> create) => Main.Run(() =>
        {
            if (application != null)
            {
                application.PropertyChanged -= OnWatchedPropertyChanged;
                application.DescendantAdded -= OnDescendantAdded;
            }

            var app = application = create();
            VisibleChain.Clear();
            Watched.Clear();
            app.PropertyChanged += OnWatchedPropertyChanged;
            app.DescendantAdded += OnDescendantAdded;
            foreach (var element in app.Descendants().ToList())
            {
                OnDescendantAdded(app, new ElementEventArgs(element));
            }

            UpdateScreen();
        });

        /// <summary>
        /// The user takes a permission away, or refuses it when the app asks.
        /// </summary>
        public static void Deny(Permission permission) => Main.Run(() =>
        {
            DeniedPermissions.Add(permission);
            permissions.Deny(permission);
        });

        /// <summary>
        /// The user allows a permission again in the phone's settings.
        /// </summary>
        public static void Allow(Permission permission) => Main.Run(() =>
        {
            DeniedPermissions.Remove(permission);
            permissions.Allow(permission);
        });

        internal static Dialog Show(string kind, string title, string message, params string[] buttons)
        {
            var dialog = new Dialog(kind, title, message, buttons);
            lock (ShownDialogs)
            {
                ShownDialogs.Add(dialog);
            }

            return dialog;
        }

        private static void OnDescendantAdded(object sender, ElementEventArgs e)
        {
            if (e.Element is VisualElement visual)
            {
                visual.IsPlatformEnabled = true;
            }

            if ((e.Element is NavigationPage || e.Element is FlyoutPage) && Watched.Add(e.Element))
            {
                e.Element.PropertyChanged += OnWatchedPropertyChanged;
            }
        }

        private static void OnWatchedPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(Application.MainPage) || e.PropertyName == nameof(NavigationPage.CurrentPage)
                || e.PropertyName == nameof(FlyoutPage.Detail) || e.PropertyName == nameof(FlyoutPage.IsPresented))
            {
                Main.Run(UpdateScreen);
            }
        }

        /// <summary>
        /// Works out the pages on screen; those that left get Disappearing, the new ones are laid
        /// out and get Appearing. It runs on the main thread, where the app changes its pages.
        /// </summary>
        private static void UpdateScreen()
        {
            // An update nested in another (a page pushing another as it appears) makes that one
            // run again.
            if (updating)
            {
                updateAgain = true;
                return;
            }

            updating = true;
            try
            {
                do
                {
                    updateAgain = false;
                    var chain = ScreenChain(application?.MainPage).ToList();
                    var gone = VisibleChain.Where(p => !chain.Contains(p)).Reverse().ToList();
                    var come = chain.Where(p => !VisibleChain.Contains(p)).ToList();
                    VisibleChain.Clear();
                    VisibleChain.AddRange(chain);

                    foreach (var page in gone)
                    {
                        page.SendDisappearing();
                    }

                    foreach (var page in come)
                    {
                        Enable(page);
                        if (page is FlyoutPage flyout)
                        {
                            ((IFlyoutPageController)flyout).UpdateFlyoutLayoutBehavior();
                            ((IFlyoutPageController)flyout).FlyoutBounds = new Rectangle(0, 0, ScreenWidth * 0.8, ScreenHeight);
                            ((IFlyoutPageController)flyout).DetailBounds = new Rectangle(0, 0, ScreenWidth, ScreenHeight);
                        }

                        page.Layout(new Rectangle(0, 0, ScreenWidth, ScreenHeight));
                    }

                    foreach (var page in come)
                    {
                        page.SendAppearing();
                    }
                }
                while (updateAgain);
            }
            finally
            {
                updating = false;
            }
        }

        private static IEnumerable<Page> ScreenChain(Page page)
        {
            while (page != null)
            {
                yield return page;
                switch (page)
                {
                    case NavigationPage navigation:
                        page = navigation.CurrentPage;
                        break;
                    case FlyoutPage flyout:
                        if (flyout.IsPresented && flyout.Flyout != null)
                        {
                            yield return flyout.Flyout;
                        }

                        page = flyout.Detail;
                        break;
                    default:
                        page = null;
                        break;
                }
            }
        }

        private static void Enable(Element element)
        {
            foreach (var visual in new[] { element }.Concat(element.Descendants()).OfType<VisualElement>())
            {
                visual.IsPlatformEnabled = true;
            }
        }
    }
}
