/*
 * Runs the whole app on StandInPhone's Phone through TestPhone.Launch and checks start-up, the
 * side menu and the central page's tiles. Without a saved token, launch ends on LoginPage; with
 * one, on CentralPage. Tests tap controls by their visible text, then wait with UntilVisible or
 * Answer instead of reading the visible page at once.
 */
using System.Linq;
using Pelsaza.Organizer.Domains;
using Pelsaza.Organizer.Domains.Infrastructure;
using Pelsaza.Organizer.Tests.Support;
using Pelsaza.Organizer.ViewModels.Base;
using Pelsaza.Organizer.Views;
using Plugin.Permissions.Abstractions;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using StandInPhone;
using Xamarin.Forms;
using Xunit;

namespace Pelsaza.Organizer.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsSignInUnlessATokenIsSaved()
        {
            Assert.IsType<LoginPage>(TestPhone.Launch(signedIn: false));
            // Signed out, the app's main page is a NavigationPage whose root is MainPage.
            Assert.IsType<MainPage>(((NavigationPage)Application.Current.MainPage).RootPage);

            var page = TestPhone.Launch();
            Assert.IsType<CentralPage>(page);
            Assert.IsType<CentralPage>(((NavigationPage)App.ApplicationMainPage.Detail).CurrentPage);
            // After sign-in, no LoginPage is left on the navigation stack.
            Assert.DoesNotContain(App.Navigation.NavigationStack, p => p is LoginPage);

            // The phone starts again on the same folder, and reads the saved sign-in back.
            Phone.Start(Phone.AppDataFolder);
            // A fresh App on the same data folder must open on CentralPage, which shows the
            // sign-in was saved across launches.
            Phone.LoadApplication(() => new App(Phone.AppDataFolder));
            Assert.IsType<CentralPage>(Phone.VisiblePage);
        }

        [Fact]
        public void SideMenuOpensItsPages()
        {
            TestPhone.Launch();

            Phone.TapMenu("Privacy Policy");
            Assert.Contains(Phone.Elements(TestPhone.UntilVisible<PrivacyPolicy>()).OfType<Label>(), l => l.Text == "Contacting Us");

            Phone.TapMenu("За нас");
            TestPhone.UntilVisible<AboutPage>();
            Assert.Equal("За нас", Phone.VisiblePage.Title);
            Phone.Tap("Научете повече");
            // The link opens an external URI, checked by host only.
            Assert.Contains(Phone.OpenedUris, u => u.Host == "info.organizer.example");

            Phone.TapMenu("Начало");
            TestPhone.UntilVisible<CentralPage>();

            Phone.TapMenu("Изход");
            TestPhone.UntilVisible<LoginPage>();
            // Signing out must clear App.IsUserLoggedIn, as well as return to the login page.
            Assert.False(App.IsUserLoggedIn);
        }

        [Fact]
        public void CentralPageTilesPaintAndOpenTheirPages()
        {
            var central = TestPhone.Launch();
            foreach (var canvas in Phone.Elements(central).OfType<SKCanvasView>())
            {
                SKColor corner = SKColors.Empty;
                // The tile's top-right pixel is read inside PaintSurface. The wait below passes
                // only once a paint has made it non-transparent.
                canvas.PaintSurface += (s, e) => corner = e.Surface.Snapshot().PeekPixels().GetPixelColor(e.Info.Width - 1, 0);
                canvas.InvalidateSurface();
                TestPhone.Until(() => corner.Alpha != 0, "the tile's paint");
            }

            // With phone permission denied, tapping the calls tile shows a message and stays on
            // the central page. Once permission is allowed, the same tap opens the call log.
            Phone.Deny(Permission.Phone);
            Phone.Tap("Повиквания");
            TestPhone.Answer("Не е разрешен достъпа до повикванията на устройството", "OK");
            Assert.Same(central, Phone.VisiblePage);
            Phone.Allow(Permission.Phone);
            Phone.Tap("Повиквания");
            TestPhone.UntilVisible<CallLogPage>();
            Assert.True(Phone.Back());

            Phone.Tap("Клиенти");
            TestPhone.UntilVisible<ClientsPage>();
            Assert.True(Phone.Back());

            Phone.Tap("Към ERP");
            var web = (WebView)TestPhone.UntilVisible<ErpPage>().Content;
            // The ERP WebView must load the configured sign-in endpoint and use the very same
            // cookie container as the HTTP client service.
            Assert.Equal(ViewModelLocator.Resolve<IConfigurationService>().Endpoints.SignIn, ((UrlWebViewSource)web.Source).Url);
            Assert.Same(ViewModelLocator.Resolve<IHttpClientService>().Cookies, web.Cookies);
        }
    }
}
