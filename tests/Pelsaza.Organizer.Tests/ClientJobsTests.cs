using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pelsaza.Organizer.Domains.Infrastructure;
using Pelsaza.Organizer.Models;
using Pelsaza.Organizer.Tests.Support;
using Pelsaza.Organizer.ViewModels;
using Pelsaza.Organizer.ViewModels.Base;
using Pelsaza.Organizer.Views;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using StandInPhone;
using Xamarin.Forms;
using Xunit;

namespace Pelsaza.Organizer.Tests
{
    public class ClientJobsTests
    {
        /// <summary>
        /// Its number belongs to client-1, so its item takes the client's name, and the call's own
        /// name follows the number in brackets, as the first test checks.
        /// </summary>
        private static readonly CallLogItem KnownCall = new CallLogItem { DisplayName = "Иван мобилен", Phone = "0888000001", CallType = "1", Date = new DateTime(2026, 12, 1, 10, 30, 0), Duration = "65" };
        /// <summary>
        /// No client has this number, so its item is flagged as missing in the ERP and its row
        /// offers a Добави button.
        /// </summary>
        private static readonly CallLogItem UnknownCall = new CallLogItem { DisplayName = "Мария", Phone = "0899 111 222", CallType = "3", Date = new DateTime(2026, 12, 2, 9, 0, 0), Duration = "0" };

        /// <summary>
        /// Finds only labels outside list rows, because Phone.Elements stops at a ListView and does
        /// not walk its cells.
        /// </summary>
        private static bool Shows(string text) => Phone.Elements().OfType<Label>().Any(l => l.Text == text);

        /// <summary>
        /// The log is written before Launch so the app reads it on its first load. The wait also
        /// needs items or the empty flag, so a view model that reports not busy before its load has
        /// started does not end it.
        /// </summary>
        private static CallLogViewModel OpenCallLog(params CallLogItem[] log)
        {
            TestPhone.WriteCallLog(log);
            TestPhone.Launch();
            Phone.Tap("Повиквания");
            var viewModel = (CallLogViewModel)TestPhone.UntilVisible<CallLogPage>().BindingContext;
            TestPhone.Until(() => !viewModel.IsBusy && (viewModel.Items.Any() || viewModel.IsListEmpty));
            return viewModel;
        }

        /// <summary>
        /// When a token is given, the app launches signed in with it; the last step of
        /// ClientsAreListedFilteredAndOpened uses one for an agent with no clients.
        /// </summary>
        private static ClientsViewModel OpenClients(string token = null)
        {
            TestPhone.Launch(token: token);
            Phone.Tap("Клиенти");
            var viewModel = (ClientsViewModel)TestPhone.UntilVisible<ClientsPage>().BindingContext;
            TestPhone.Until(() => !viewModel.IsBusy && (viewModel.Items.Any() || viewModel.IsListEmpty));
            return viewModel;
        }

        /// <summary>
        /// Used after any tap that leads to a client's offers; it returns the loaded view model so
        /// the caller can check the client and items.
        /// </summary>
        private static RealEstatesViewModel UntilOffersLoaded()
        {
            var viewModel = (RealEstatesViewModel)TestPhone.UntilVisible<RealEstatesPage>().BindingContext;
            TestPhone.Until(() => !viewModel.IsBusy && (viewModel.Items.Any() || viewModel.IsListEmpty));
            return viewModel;
        }

        /// <summary>
        /// Reads the view model of whatever page is visible, so it serves both the new-client and
        /// new-offer forms. The loaded check waits for picker lists, without which Phone.Pick would
        /// throw for a missing item.
        /// </summary>
        private static void UntilNomenclatures(Func<bool> loaded) => TestPhone.Until(() => !((BaseViewModel)Phone.VisiblePage.BindingContext).IsBusy && loaded());

        [ReleaseFact]
        public void CallLogIsMatchedToClientsAndLeadsToThem()
        {
            var viewModel = OpenCallLog(KnownCall, UnknownCall);

            // The matched item's id is the client's, and its display name is the client's name
            // rather than the call's.
            var known = viewModel.Items.Single(i => i.Id == "client-1");
            Assert.Equal("Иван Петров", known.DisplayName);
            Assert.Equal("0888000001 (Иван мобилен)", known.Phone);
            Assert.False(known.IsMissingInErp);
            Assert.True(viewModel.Items.Single(i => i.Phone == "0899 111 222").IsMissingInErp);

            // With row given, Tap looks for the list row whose texts contain the number and clicks
            // that row's Добави button.
            Phone.Tap("Добави", row: "0899 111 222");
            var client = ((NewClientViewModel)TestPhone.UntilVisible<NewClientPage>().BindingContext).Client;
            Assert.Equal(("Мария", "0899 111 222"), (client.Name, client.Phone));
            // Tapping the matched row later replaces the selected call with that row's item, which
            // Assert.Same checks below.
            Assert.Equal("0899 111 222", App.SelectedCall.Phone);
            // True means the app handled the press and left the form.
            Assert.True(Phone.Back());

            TestPhone.UntilVisible<CallLogPage>();
            Phone.Tap("Иван Петров");
            Assert.Equal("client-1", UntilOffersLoaded().Client.Id);
            Assert.Same(known, App.SelectedCall);
        }

        [ReleaseFact]
        public void CallLogEmptyDeniedOrFailing()
        {
            var viewModel = OpenCallLog();
            Assert.True(Shows("Списакът с обаждания е празен"));

            // The file now holds a call, so the empty list after the pull comes from the denied
            // permission alone.
            TestPhone.WriteCallLog(KnownCall);
            Phone.Deny(Permission.Phone);
            Phone.Pull();
            TestPhone.Until(() => !viewModel.IsBusy);
            Assert.Empty(viewModel.Items);
            Phone.Allow(Permission.Phone);

            // The failing service is in place for one pull only; the next pull, with the real
            // service back, must still fill the list.
            var permissions = CrossPermissions.Current;
            CrossPermissions.Current = new FailingPermissions();
            Phone.Pull();
            CrossPermissions.Current = permissions;
            Phone.Pull();
            TestPhone.Until(() => !viewModel.IsBusy && viewModel.Items.Any(), "the call log after a failed permission check");

            // Text that is not a call log makes the next read fail, which the app reports with the
            // general error and then returns to the central page.
            System.IO.File.WriteAllText(System.IO.Path.Combine(Phone.AppDataFolder, "calllog.json"), "not a call log");
            Phone.Pull();
            TestPhone.Answer("Настъпи грешка. Моля опитайте отново!", "OK");
            TestPhone.UntilVisible<CentralPage>();
        }

        [DebugFact]
        [Trait("Build", "Debug")]
        public void CallLogIsMatchedToTheMockClients()
        {
            // In a debug build this number matches the first mock client, whose name carries the
            // ERP suffix.
            var viewModel = OpenCallLog(new CallLogItem { DisplayName = "Иван", Phone = "0000 000 001" }, UnknownCall);

            Assert.Equal("Иван Петров ERP", viewModel.Items[0].DisplayName);
            Assert.True(viewModel.Items[1].IsMissingInErp);
        }

        [ReleaseFact]
        public void ClientsAreListedFilteredAndOpened()
        {
            var viewModel = OpenClients();
            // Only the first two names are compared, in order, so further clients do not break the
            // check.
            Assert.Equal(new[] { "Иван Петров", "Петър Иванов" }, viewModel.FilteredItems.Select(c => c.Name).Take(2));

            // 'иван' matches both clients, the upper-case text with @ matches only Петър Иванов,
            // and 'иван 002' matches neither.
            Phone.Enter("Филтър", "иван");
            Assert.Equal(2, viewModel.FilteredItems.Count());
            Phone.Enter("Филтър", "PIVANOV@");
            Assert.Equal("Петър Иванов", viewModel.FilteredItems.Single().Name);
            Phone.Enter("Филтър", "иван 002");
            Assert.Empty(viewModel.FilteredItems);
            // The filter is cleared so that both rows are on the screen for the taps by name that
            // follow.
            Phone.Enter("Филтър", "");

            // The Оферти button in Петър Иванов's row leads to that client's offers, client-2.
            Phone.Tap("Оферти", row: "Петър Иванов");
            Assert.Equal("client-2", UntilOffersLoaded().Client.Id);
            Assert.True(Phone.Back());
            // Waits for the list to be loaded again, so the next tap finds its row.
            TestPhone.Until(() => !viewModel.IsBusy && viewModel.Items.Any(), "the clients again");
            Phone.Tap("Иван Петров");
            Assert.Equal("client-1", UntilOffersLoaded().Client.Id);
            Assert.True(Phone.Back());
            TestPhone.Until(() => !viewModel.IsBusy && viewModel.Items.Any(), "the clients again");

            Phone.Tap("Нов клиент");
            var client = ((NewClientViewModel)TestPhone.UntilVisible<NewClientPage>().BindingContext).Client;
            // A new client starts with empty name and phone and no id.
            Assert.Equal((string.Empty, string.Empty, (string)null), (client.Name, client.Phone, client.Id));

            // A launch with another agent's token, whose client list is empty.
            OpenClients(TestPhone.Token("new-agent@organizer.example", "new-agent-2026"));
            Assert.True(Shows("Няма въведени клиенти"));
        }

        [DebugFact]
        [Trait("Build", "Debug")]
        public void ClientsComeFromTheMock()
        {
            Assert.Equal(2, OpenClients().Items.Count);
        }

        /// <summary>
        /// Saving the empty form first must show the required-fields message; then every starred
        /// field and the description are filled, and saving is left to the caller.
        /// </summary>
        private static NewClientViewModel FillNewClient()
        {
            TestPhone.Launch();
            Phone.Tap("Клиенти");
            TestPhone.UntilVisible<ClientsPage>();
            Phone.Tap("Нов клиент");
            var viewModel = (NewClientViewModel)TestPhone.UntilVisible<NewClientPage>().BindingContext;
            UntilNomenclatures(() => viewModel.RealEstateTypes.Any());

            Phone.Tap("Запис");
            // Waits for the validation result before checking for the message.
            TestPhone.Until(() => viewModel.HasErrors && !viewModel.IsBusy);
            Assert.True(Shows("Моля попълнете задължителните полета"));

            Phone.Enter("Име *", "Мария Георгиева");
            Phone.Enter("Телефон *", "0899 111 222");
            Phone.Pick("Тип оферта *", "Купува");
            Phone.Pick("Тип имот *", "Къща");
            Phone.Enter("Заглавие *", "Къща с двор");
            Phone.Enter("Описание", "до 200 000 лв.");
            return viewModel;
        }

        [ReleaseFact]
        public void NewClientIsSavedWithItsFirstOffer()
        {
            FillNewClient();
            // The name is absent before the save, so finding it stored afterwards proves the save
            // wrote it.
            Assert.DoesNotContain(TestPhone.Stored("Client"), c => (string)c["Name"] == "Мария Георгиева");

            Phone.Tap("Запис");
            var offers = UntilOffersLoaded();
            Assert.Equal("Мария Георгиева", offers.Client.Name);
            var offer = offers.Items.Single();
            Assert.Equal(("Къща с двор", "Купува", "Къща"), (offer.Title, offer.OfferType.Name, offer.FirstType.Name));
            Assert.Equal("0899 111 222", (string)TestPhone.Stored("Client").Single(c => (string)c["Id"] == offers.Client.Id)["Phone"]);
            // After saving, the form page no longer lies on the navigation stack.
            Assert.DoesNotContain(App.Navigation.NavigationStack, p => p is NewClientPage);
        }

        [ReleaseFact]
        public void NewClientThatFailsToSaveSaysSo()
        {
            FillNewClient();
            // An expired token on the shared HTTP client makes the save fail, and the app says so
            // in a dialog.
            ViewModelLocator.Resolve<IHttpClientService>().ApplyTokenAuthorization("expired-token");

            Phone.Tap("Запис");
            TestPhone.Answer("Имаше проблем при записа. Моля опитайте отново!", "OK");
        }

        [DebugFact]
        [Trait("Build", "Debug")]
        public void NewClientIsSavedOnTheMock()
        {
            FillNewClient();
            Phone.Tap("Запис");
            Assert.Equal("Мария Георгиева", UntilOffersLoaded().Client.Name);
        }

        private static RealEstatesViewModel OpenOffers(string clientName)
        {
            OpenClients();
            Phone.Tap(clientName);
            return UntilOffersLoaded();
        }

        [ReleaseFact]
        public void OffersOfAClientOpenTheirOptions()
        {
            var viewModel = OpenOffers("Иван Петров");
            Assert.Equal("Иван Петров", Phone.VisiblePage.Title);
            Assert.Equal("offer-1", viewModel.Items.Single().Id);

            Phone.Tap("Апартамент");
            // Tapping the offer's title opens a Създай dialog with these buttons; Отказ closes it
            // and leaves the offers page on top.
            Assert.Equal(new[] { "Бележка", "Снимка", "Скица", "Отказ" }, TestPhone.Answer("Създай", "Отказ").Buttons);
            Assert.IsType<RealEstatesPage>(Phone.VisiblePage);

            // Each option of the Опции button in the Продава row must open its own page, and Back
            // must return to the offers.
            foreach (var (option, page) in new[] { ("Бележка", typeof(NotePage)), ("Снимка", typeof(ImagesPage)), ("Скица", typeof(Views.FloorPlan)) })
            {
                Phone.Tap("Опции", row: "Продава");
                TestPhone.Answer("Създай", option);
                TestPhone.Until(() => Phone.VisiblePage.GetType() == page, page.Name);
                Assert.True(Phone.Back());
                // Leaving the floor plan asks for confirmation in an Изход dialog, answered with
                // Да.
                if (page == typeof(Views.FloorPlan))
                {
                    TestPhone.Answer("Изход", "Да");
                }

                // The offers load again before the next tap on a row.
                UntilOffersLoaded();
            }

            Phone.Tap("Нова оферта");
            // The new offer's form receives the very client object of the offers page.
            Assert.Same(viewModel.Client, ((NewRealEstateViewModel)TestPhone.UntilVisible<NewRealEstatePage>().BindingContext).RealEstate.Client);
        }

        [DebugFact]
        [Trait("Build", "Debug")]
        public void OffersComeFromTheMock()
        {
            var viewModel = OpenOffers("Иван Петров ERP");
            Assert.Equal("Иван Петров ERP", Phone.VisiblePage.Title);
            Assert.Equal(30, viewModel.Items.Count);
        }

        /// <summary>
        /// Also checks that the visibility picker offers three choices once the lists are loaded.
        /// </summary>
        private static NewRealEstateViewModel OpenNewOffer(string clientName)
        {
            OpenOffers(clientName);
            Phone.Tap("Нова оферта");
            var viewModel = (NewRealEstateViewModel)TestPhone.UntilVisible<NewRealEstatePage>().BindingContext;
            UntilNomenclatures(() => viewModel.RealEstateTypes.Any());
            Assert.Equal(3, viewModel.OfferVisibilityTypes.Count());
            return viewModel;
        }

        private static void FillNewOffer()
        {
            Phone.Pick("Тип оферта *", "Дава под наем");
            // Pick matches the item text exactly, so the name is written as the picker shows it.
            Phone.Pick("Видимост оферта *", "Публчна");
            Phone.Pick("Тип имот *", "Офис");
            Phone.Enter("Заглавие *", "Офис под наем");
            Phone.Enter("Описание", "80 кв. м");
        }

        [ReleaseFact]
        public void NewOfferIsSavedForTheClient()
        {
            OpenOffers("Петър Иванов");
            Assert.True(Shows("Няма въведени имоти"));
            var viewModel = OpenNewOffer("Петър Иванов");
            // Only the offer type is set, so saving must fail validation and store no offer for
            // client-2.
            Phone.Pick("Тип оферта *", "Дава под наем");
            Phone.Tap("Запис");
            TestPhone.Until(() => viewModel.HasErrors && !viewModel.IsBusy);
            Assert.DoesNotContain(TestPhone.Stored("Offer"), o => (string)o["ClientId"] == "client-2");

            FillNewOffer();
            Phone.Tap("Запис");
            var offers = UntilOffersLoaded();
            var offer = offers.Items.Single();
            Assert.Equal(("Офис под наем", "80 кв. м", "Дава под наем", "Публчна", "Офис"),
                (offer.Title, offer.Description, offer.OfferType.Name, offer.Visibility.Name, offer.FirstType.Name));
            // Exactly one stored offer for client-2, which the failed save below must leave
            // unchanged.
            Assert.Single(TestPhone.Stored("Offer"), o => (string)o["ClientId"] == "client-2");

            OpenNewOffer("Петър Иванов");
            FillNewOffer();
            ViewModelLocator.Resolve<IHttpClientService>().ApplyTokenAuthorization("expired-token");
            Phone.Tap("Запис");
            TestPhone.Answer("Настъпи грешка. Моля опитайте отново!", "OK");
            Assert.Single(TestPhone.Stored("Offer"), o => (string)o["ClientId"] == "client-2");
        }

        [DebugFact]
        [Trait("Build", "Debug")]
        public void NewOfferIsSavedOnTheMock()
        {
            OpenNewOffer("Петър Иванов ERP");
            FillNewOffer();
            Phone.Tap("Запис");
            UntilOffersLoaded();
        }

        /// <summary>
        /// A phone whose permission check fails.
        /// </summary>
        private sealed class FailingPermissions : IPermissions
        {
            /// <summary>
            /// Throws at the call itself rather than returning a faulted task, since the method is
            /// not async.
            /// </summary>
            public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission) => throw new InvalidOperationException("The permission check failed.");

            public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions) => throw new InvalidOperationException("The permission request failed.");
        }
    }
}
