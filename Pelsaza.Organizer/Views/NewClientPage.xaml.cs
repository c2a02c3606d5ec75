/*
 * Code-behind for a client form: the constructor binds a resolved view model to a client (a blank
 * one if none is given) and sets what happens after a save, appearing loads nomenclatures, and the
 * save button runs the view model's save command.
 */
using System;
using Pelsaza.Organizer.Models;
using Pelsaza.Organizer.ViewModels;
using Pelsaza.Organizer.ViewModels.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelsaza.Organizer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewClientPage : ContentPage
    {
        readonly NewClientViewModel viewModel;
        bool isNavigating = false;

        public NewClientPage(Client client = null)
        {
            InitializeComponent();

            BindingContext = viewModel = ViewModelLocator.Resolve<NewClientViewModel>();
			// The lambda reads viewModel.Client only when it runs, so the real estates page gets
			// the client as it is after the save, and the form is popped first so it is no longer
			// on the stack.
			viewModel.SetSaveSuccessAction(new Command(async () =>
                                                    {
                                                        await App.Navigation.PopAsync();
                                                        await App.Navigation.PushAsync(new RealEstatesPage(viewModel.Client));
                                                    }));
                                                
            // A null argument becomes a client with empty Name and Phone, and a missing RealEstate
            // is created too, so the view model never binds to null parts.
            client = client ?? new Client
            {
                Name = string.Empty,
                Phone = string.Empty
            };

            client.RealEstate = client.RealEstate ?? new RealEstate();
            
            viewModel.Client = client;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Runs on every appearance, including when navigation returns to this page.
            viewModel.LoadNomenclatures();

        }
        void SaveClicked(object sender, EventArgs e)
        {
            // The flag blocks only clicks made while Execute is running, because it is cleared as
            // soon as Execute returns.
            if (!isNavigating)
            {
                isNavigating = true;
                viewModel.ExecuteSaveClientCommand.Execute(null);
                isNavigating = false;
            }

        }
    }
}
