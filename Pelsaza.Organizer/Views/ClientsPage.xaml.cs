/*
 * Lists clients, reloading them each time the page appears, and opens a real-estates page for a
 * tapped or selected client or a new-client page. The isNavigating flag, reset in OnAppearing,
 * allows only one page push until this page shows again.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


using Pelsaza.Organizer.Models;
using Pelsaza.Organizer.ViewModels;
using Pelsaza.Organizer.ViewModels.Base;

namespace Pelsaza.Organizer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClientsPage : ContentPage
    {
        /// <summary>
        /// Set before each push and cleared only in OnAppearing, so repeated taps during a push
        /// open no second page.
        /// </summary>
        bool isNavigating;
        
        ClientsViewModel viewModel;        

        public ClientsPage()
        {
            InitializeComponent();

            this.BindingContext = viewModel = ViewModelLocator.Resolve<ClientsViewModel>();
        }

        protected override void OnAppearing()
        {
            // Whenever this page shows, the app-wide selected call is cleared.
            App.SelectedCall = null;
            this.isNavigating = false;

            base.OnAppearing();
            
            viewModel.LoadItemsCommand.Execute(null);
        }

        void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (ItemsListView.SelectedItem != null)
            {
                Client client = e.SelectedItem as Client;
                NavigateToClientPage(client);

                // Clearing the selection raises this event again with a null item; the check above
                // skips that call, and the same row can then be selected again.
                ItemsListView.SelectedItem = null;
            }
        }

        void ClientClicked(object sender, EventArgs e)
        {
            var client = GetClientBySender(sender);
            NavigateToClientPage(client);
        }

        async void NavigateToClientPage(Client client)
        {
            if (!isNavigating)
            {
                isNavigating = true;
                await App.Navigation.PushAsync(new RealEstatesPage(client));
            }
        }

        async void NewClient(object sender, EventArgs e)
        {
            if (!isNavigating)
            {
                isNavigating = true;
                await App.Navigation.PushAsync(new NewClientPage(null));
            }
        }

        Client GetClientBySender(object sender)
        {
            // The sender must be a BindableObject whose BindingContext is a Client, or the cast
            // throws.
            return (Client)((BindableObject)sender).BindingContext;
        }
    }
}
