/*
 * Tests sign-in and session handling. They fill in the login page and check secure storage,
 * navigation, and the HTTP client's cookies. Stored reads a secure-storage value synchronously and
 * gives null for a key that is absent. Further tests cover the terms screen, sign-out when the
 * token has expired, and the registered services called directly.
 */
using System;
using System.Linq;
using Pelsaza.Organizer.Domains;
using Pelsaza.Organizer.Domains.Infrastructure;
using Pelsaza.Organizer.Models;
using Pelsaza.Organizer.Tests.Support;
using Pelsaza.Organizer.ViewModels;
using Pelsaza.Organizer.ViewModels.Base;
using Pelsaza.Organizer.Views;
using StandInPhone;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xunit;

namespace Pelsaza.Organizer.Tests
{
    public class SignInTests
    {
        private static string Stored(string key) => SecureStorage.GetAsync(key).Result;

        /// <summary>
        /// Finds the email and password fields by their text, fills them in, and taps Вход.
        /// </summary>
        private static void SignIn(string email, string password)
        {
            Phone.Enter("Имейл", email);
            Phone.Enter("Парола", password);
            Phone.Tap("Вход");
        }

        [ReleaseFact]
        public void SignInAgainstTheApiSavesTheSessionAndOpensTheCallLog()
        {
            TestPhone.Launch(signedIn: false);
            // Removes any saved username, so the check that a failed sign-in stores none starts
            // from nothing.
            SecureStorage.Remove("username");

            // Empty fields and a wrong password both end with invalid credentials, an error label,
            // and neither a token nor a username stored.
            SignIn("", "");
            var viewModel = (LoginViewModel)Phone.VisiblePage.BindingContext;
            TestPhone.Until(() => viewModel.AreCredentialsInvalid && !viewModel.IsBusy);
            SignIn(TestPhone.Email, "wrong");
            TestPhone.Until(() => viewModel.AreCredentialsInvalid && !viewModel.IsBusy);
            Assert.Contains(Phone.Elements().OfType<Label>(), l => l.Text == "Грешен имейл или парола");
            Assert.Null(Stored("oauth_token"));
            Assert.Null(Stored("username"));

            // Valid credentials store the token, username and password. The call log becomes the
            // detail page, the login page leaves the navigation stack, and the sign-in endpoint
            // holds a session cookie.
            SignIn(TestPhone.Email, TestPhone.Password);
            TestPhone.UntilVisible<CallLogPage>();
            Assert.False(string.IsNullOrEmpty(Stored("oauth_token")));
            Assert.Equal(TestPhone.Email, Stored("username"));
            Assert.Equal(TestPhone.Password, Stored("password"));
            Assert.IsType<CallLogPage>(((NavigationPage)App.ApplicationMainPage.Detail).CurrentPage);
            Assert.DoesNotContain(App.Navigation.NavigationStack, p => p is LoginPage);
            var signInUri = new Uri(ViewModelLocator.Resolve<IConfigurationService>().Endpoints.SignIn);
            Assert.NotNull(ViewModelLocator.Resolve<IHttpClientService>().Cookies.GetCookies(signInUri)["session"]);
        }

        [DebugFact]
        [Trait("Build", "Debug")]
        public void SignInOnTheMocksTakesTheDemoUser()
        {
            TestPhone.Launch(signedIn: false);
            // In a Debug build the demo user is refused with 1234 and accepted with 12345, and the
            // fixed token secret-token is then stored.
            SignIn("demo", "1234");
            var viewModel = (LoginViewModel)Phone.VisiblePage.BindingContext;
            TestPhone.Until(() => viewModel.AreCredentialsInvalid && !viewModel.IsBusy);

            SignIn("demo", "12345");
            TestPhone.UntilVisible<CallLogPage>();
            Assert.Equal("secret-token", Stored("oauth_token"));
        }

        [Fact]
        public void TermsAreClearedWhenRejectedAndStoredWhenAccepted()
        {
            TestPhone.Launch(signedIn: false);
            SecureStorage.Remove("accepted_terms");
            // The app is loaded again after accepted_terms is removed, so it starts on the terms
            // screen.
            Phone.LoadApplication(() => new App(Phone.AppDataFolder));

            // Rejecting keeps the terms on screen and stores nothing. Accepting stores "true" and
            // hides them.
            Phone.Tap("Отказвам");
            Assert.Null(Stored("accepted_terms"));
            Assert.Contains(Phone.Elements().OfType<Label>(), l => l.Text == "Общи условия");

            Phone.Tap("Приемам");
            TestPhone.Until(() => Stored("accepted_terms") == "true");
            Assert.DoesNotContain(Phone.Elements().OfType<Label>(), l => l.Text == "Общи условия");
        }

        [ReleaseFact]
        public void AnExpiredTokenSignsTheUserOut()
        {
            // Launches with an expired token. Opening the client list must lead back to the login
            // page and remove the stored token.
            TestPhone.Launch(token: "expired-token");
            Phone.Tap("Клиенти");

            TestPhone.UntilVisible<LoginPage>();
            Assert.Null(Stored("oauth_token"));
        }

        [ReleaseFact]
        public void ServicesReachTheApiThroughTheAppsRegistrations()
        {
            TestPhone.Launch();

            // The seeded server must return the two known clients first, four offer types, and a
            // real estate type named Ателие.
            var clients = ViewModelLocator.Resolve<IClientService>().FetchMyClients().Result;
            Assert.Equal(new[] { "Иван Петров", "Петър Иванов" }, clients.Select(c => c.Name).Take(2));
            var nomenclatures = ViewModelLocator.Resolve<INomenclatureService>();
            Assert.Equal(4, nomenclatures.GetOfferTypesAsync().Result.Count());
            Assert.Contains(nomenclatures.GetRealEstateTypesAsync().Result, t => t.Name == "Ателие");

            // A note from a call with no offer, and an offer with no client, as the models allow.
            ViewModelLocator.Resolve<INotesService>().SaveAsync(new Note { Description = "Обаждане", CallLogItem = new CallLogItem { Phone = "0899 111 222" } }).Wait();
            Assert.Equal("Обаждане", (string)TestPhone.Stored("Event").Last()["Event"]["Description"]);
            // CreateRealEstate must return the id of the offer the server stored last.
            var types = nomenclatures.GetOfferTypesAsync().Result;
            var offer = new RealEstate { Title = "Гараж", OfferType = types.First(), Visibility = nomenclatures.GetOfferVisibilityTypesAsync().First(), FirstType = types.First() };
            Assert.Equal(ViewModelLocator.Resolve<IRealEstateService>().CreateRealEstate(offer).Result, (string)TestPhone.Stored("Offer").Last()["Offer"]["Id"]);
        }
    }
}
