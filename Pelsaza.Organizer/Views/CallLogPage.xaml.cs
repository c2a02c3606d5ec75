/*
 * Shows the call log and sends a chosen call either to a new-client form or to that client's
 * real-estate page, depending on whether the call is missing in the ERP. Calls arrive from list
 * selection or from row-level handlers that read the row's binding context. Each entry point
 * stores the chosen call in App.SelectedCall before navigating. A shared flag blocks further
 * pushes until the page appears again.
 */
using Pelsaza.Organizer.Models;
using Pelsaza.Organizer.ViewModels;
using Pelsaza.Organizer.ViewModels.Base;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelsaza.Organizer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CallLogPage : ContentPage
    {
        private readonly CallLogViewModel viewModel;
        /// <summary>
        /// Stops repeated taps from pushing several pages; only OnAppearing clears it, after the
        /// pushed page is popped.
        /// </summary>
        private bool isNavigating = false;

        public CallLogPage()
        {
            InitializeComponent();
            BindingContext = viewModel = ViewModelLocator.Resolve<CallLogViewModel>();
        }

        protected override async void OnAppearing()
        {
            // Redirects to login unless the login page is already on top; an empty stack skips the
            // redirect, and the early return skips loading.
            if (!App.IsUserLoggedIn && App.Navigation.NavigationStack.Count > 0
                && App.Navigation.NavigationStack.Last().GetType() != typeof(LoginPage))
            {
                await App.Navigation.PushAsync(new LoginPage());
                return;
            }

            base.OnAppearing();
            isNavigating = false;

            // Loads only into an empty list, so coming back from a pushed page keeps the current
            // items.
            if (viewModel.Items.Count == 0)
            {
                viewModel.LoadItemsCommand.Execute(null);
            }
        }

        void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing SelectedItem below raises this handler again; this null check makes that
            // second call do nothing.
            if (((ListView)sender).SelectedItem != null)
            {
                var item = e.SelectedItem as CallLogItem;

                App.SelectedCall = item;

                if (item.IsMissingInErp)
                {
                    AddToErp(item.ToClient());
                }
                else
                {
                    GoToClientPage(item.ToClient());
                }

                ((ListView)sender).SelectedItem = null;
            }
        }

        void AddToErp(object sender, EventArgs e)
        {
            App.SelectedCall = GetCallLogItemBySender(sender);
            AddToErp(GetClientBySender(sender));
        }

        async void AddToErp(Client client)
        {
            if (!isNavigating)
            {
                isNavigating = true;
                await App.Navigation.PushAsync(new NewClientPage(client));
            }
        }

        void GoToClientPage(object sender, EventArgs e)
        {
            App.SelectedCall = GetCallLogItemBySender(sender);
            GoToClientPage(GetClientBySender(sender));
        }

        async void GoToClientPage(Client client)
        {
            if (!isNavigating)
            {
                isNavigating = true;
                await App.Navigation.PushAsync(new RealEstatesPage(client));
            }
        }

        Client GetClientBySender(object sender)
        {
            return GetCallLogItemBySender(sender).ToClient();
        }

        CallLogItem GetCallLogItemBySender(object sender)
        {
            // Row handlers need a sender whose binding context is a CallLogItem; any other context
            // throws InvalidCastException.
            return (CallLogItem)((BindableObject)sender).BindingContext;
        }
    }
}
