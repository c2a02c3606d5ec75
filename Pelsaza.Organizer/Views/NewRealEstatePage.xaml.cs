/*
 * Lets the user enter a new real estate record for a given client. The page binds to a resolved
 * view model, which reloads nomenclatures whenever the page appears and pops the page after a
 * successful save. The Save and Cancel handlers share one flag that ignores overlapping clicks.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Pelsaza.Organizer.Common;
using Pelsaza.Organizer.Models;
using Pelsaza.Organizer.ViewModels;
using Pelsaza.Organizer.Services;
using Pelsaza.Organizer.ViewModels.Base;

namespace Pelsaza.Organizer.Views
{
	// Learn more about making custom code visible in the Xamarin.Forms previewer
	// by visiting https://aka.ms/xamarinforms-previewer
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NewRealEstatePage : ContentPage
	{
		/// <summary>
		/// While this is set, both handlers ignore clicks. Cancel never clears it, so the page
		/// takes no further clicks once it starts popping.
		/// </summary>
		private bool isNavigating;

		private NewRealEstateViewModel viewModel { get; set; }

		public NewRealEstatePage(Client client)
		{
			isNavigating = false;

			InitializeComponent();

			this.BindingContext = viewModel = ViewModelLocator.Resolve<NewRealEstateViewModel>();

			// This is registered before any save can run, so a successful save returns to the
			// previous page.
			viewModel.SetSaveSuccessAction(new Command(async () => await App.Navigation.PopAsync()));

			// The new record starts out attached to the client passed to the constructor.
			viewModel.RealEstate = new RealEstate { Client = client }; 
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			// This runs on every appearance, not only the first.
			viewModel.LoadNomenclatures();
		}

		void SaveClicked(object sender, EventArgs e)
		{
			if (!isNavigating)
			{
				isNavigating = true;
				viewModel.ExecuteSaveRealEstateCommand.Execute(null);
				isNavigating = false;
			}
		}

		async void CancelClicked(object sender, EventArgs e)
		{
			if (!isNavigating)
			{
				isNavigating = true;
				await App.Navigation.PopAsync();
			}
		}
	}
}
