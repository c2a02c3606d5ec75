/*
 * Lists a client's real estates and, when one is tapped or selected, shows an action sheet whose
 * choice pushes a note, images or floor plan page for that item. A single isNavigating flag is set
 * before any push and reset in OnAppearing, so a second page cannot be pushed while one is
 * pending. The view model reloads its items each time the page appears.
 */
using Pelsaza.Organizer.Models;
using Pelsaza.Organizer.ViewModels;
using Pelsaza.Organizer.ViewModels.Base;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelsaza.Organizer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RealEstatesPage : ContentPage
    {
        /// <summary>
        /// Cleared only when the page reappears or the action sheet yields no page choice, so
        /// repeated taps open at most one page.
        /// </summary>
        bool isNavigating;
        RealEstatesViewModel viewModel;

        public RealEstatesPage(Client client)
        {
            InitializeComponent();
            BindingContext = viewModel = ViewModelLocator.Resolve<RealEstatesViewModel>();
            viewModel.SetClient(client);
        }

        protected override void OnAppearing()
        {
            isNavigating = false;
            base.OnAppearing();
            // Runs on every appearance, so the list is refreshed after returning from a pushed
            // page.
            viewModel.LoadItemsCommand.Execute(null);
        }

        private void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Setting SelectedItem to null below raises this event again, and this check skips
            // that second call.
            if (((ListView)sender).SelectedItem != null)
            {
                var realEstate = e.SelectedItem as RealEstate;
                ShowOptions(realEstate);
                ((ListView)sender).SelectedItem = null;
            }
        }

        void RealEstateClicked(object sender, EventArgs e)
        {
            var realEstate = GetRealEstateBySender(sender);
            ShowOptions(realEstate);
        }

        private async void ShowOptions(RealEstate realEstate)
        {
            // Copies the page's client onto the item before it is handed to NotePage.
            realEstate.Client = viewModel.Client;

            if (!isNavigating)
            {
                isNavigating = true;

                // Any result other than the three options, such as cancel, reaches the final else,
                // which clears the flag so the sheet can open again.
                var action = await DisplayActionSheet("Създай", "Отказ", null, "Бележка", "Снимка", "Скица");

                if (action == "Бележка")
                    await App.Navigation.PushAsync(new NotePage(realEstate));
                else if (action == "Снимка")
                    await App.Navigation.PushAsync(new ImagesPage(realEstate.Id));
                else if (action == "Скица")
                    await App.Navigation.PushAsync(new FloorPlan(realEstate.Id));
                else
                    isNavigating = false;
            }
        }

        private async void NewRealEstate(object sender, EventArgs e)
        {
            if (!isNavigating)
            {
                isNavigating = true;

                await App.Navigation.PushAsync(new NewRealEstatePage(viewModel.Client));
            }
        }

        private RealEstate GetRealEstateBySender(object sender)
        {
            // A direct cast, so a sender whose binding context is not a RealEstate throws
            // InvalidCastException.
            return (RealEstate)((BindableObject)sender).BindingContext;
        }
    }
}
