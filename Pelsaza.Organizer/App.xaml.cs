/*
 * Sets up the application at startup. It wraps a new MainPage in a NavigationPage and then picks
 * the first screen: if secure storage holds a non-empty "oauth_token", CentralPage becomes the
 * detail page; otherwise LoginPage is pushed. Static members give the rest of the app the API, the
 * build, the main page and the selected call.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;
using Pelsaza.Organizer.Views;
using Pelsaza.Organizer.Models;

namespace Pelsaza.Organizer
{
    public partial class App : Application
    {
        public static string ActiveApi = Constants.ProdApi;
        public static string CurrentBuild = Constants.ReleaseBuild;

        public static MainPage ApplicationMainPage;

        /// <summary>
        /// Reads secure storage again on every access and blocks on the async call through Result.
        /// </summary>
        public static bool IsUserLoggedIn => !String.IsNullOrEmpty(SecureStorage.GetAsync("oauth_token").Result);

        public static CallLogItem SelectedCall { get; set; }
        
        public App(string appData = null)
        {
            InitializeComponent();

            // Stores appData under this key even when it is null.
            Properties["external_app_directory"] = appData;

            // This must be assigned before the logged-in branch below sets its Detail.
            ApplicationMainPage = new MainPage();
            MainPage = new NavigationPage(ApplicationMainPage);

            if (IsUserLoggedIn)
            {
                ApplicationMainPage.Detail = new NavigationPage(new CentralPage());
            }
            else
            {
                // LoginPage is pushed on top of the navigation stack, and the push is not awaited.
                MainPage.Navigation.PushAsync(new LoginPage()).ConfigureAwait(true);
            }
            
        }

        /// <summary>
        /// Reads Current.MainPage on every access, so it follows any later replacement of the root
        /// page.
        /// </summary>
        public static INavigation Navigation { get { return Current.MainPage.Navigation; } }

        protected override void OnStart()
        {
        }

        protected override void OnSleep()
        {
        }

        protected override void OnResume()
        {
        }
    }
}
