/*
 * Form model for creating a client. It loads offer and real-estate type lists, checks the bound
 * Client with IsValid, and sends it through clientService. It then runs a success command set by
 * the page. Client and SetSaveSuccessAction must both be set before a valid save, since both are
 * used without a null check.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Pelsaza.Organizer.Domains;
using Pelsaza.Organizer.Models;
using Xamarin.Forms;
using static Acr.UserDialogs.UserDialogs;

namespace Pelsaza.Organizer.ViewModels
{
	public class NewClientViewModel : BaseViewModel
	{
		private readonly IClientService clientService;
		private readonly INomenclatureService nomenclatureService;
		private readonly IUserDialogs userDialogs;
		private bool hasErrors;
		private Client client;
		private IEnumerable<Nomenclature> offerTypes;
		private IEnumerable<Nomenclature> realEstateTypes;

		public NewClientViewModel(IClientService clientService, INomenclatureService nomenclatureService, IUserDialogs userDialogs)
		{
			this.clientService = clientService;
			this.nomenclatureService = nomenclatureService;
			this.userDialogs = userDialogs;

			// Empty lists give bindings something to show before LoadNomenclatures fills them.
			OfferTypes = new List<Nomenclature>();
			RealEstateTypes = new List<Nomenclature>();

			ExecuteSaveClientCommand = new Command(async () => await ExecuteSaveClient());
		}

		public Command ExecuteSaveClientCommand { get; set; }

		public Command SaveSuccessAction { get; private set; }

		public Client Client
		{
			get
			{
				return client;
			}
			set
			{
				if (value == client)
				{
					return;
				}

				client = value;
				OnPropertyChanged(nameof(Client));
			}
		}

		public bool HasErrors
		{
			get
			{
				return hasErrors;
			}
			set
			{
				if (value == hasErrors)
				{
					return;
				}

				hasErrors = value;
				OnPropertyChanged(nameof(HasErrors));
			}
		}

		public IEnumerable<Nomenclature> OfferTypes
		{
			get
			{
				return offerTypes;
			}
			set
			{
				if (value == offerTypes)
				{
					return;
				}

				offerTypes = value;
				OnPropertyChanged(nameof(OfferTypes));
			}
		}

		public IEnumerable<Nomenclature> RealEstateTypes
		{
			get
			{
				return realEstateTypes;
			}
			set
			{
				if (value == realEstateTypes)
				{
					return;
				}

				realEstateTypes = value;
				OnPropertyChanged(nameof(RealEstateTypes));
			}
		}

		/// <summary>
		/// Declared async void, so callers can't await it. The two lists load one after the other,
		/// and if the first fails the second is not requested. Any failure alerts the user and pops
		/// the page.
		/// </summary>
		public async void LoadNomenclatures()
		{
			IsBusy = true;
			try
			{
				OfferTypes = await nomenclatureService.GetOfferTypesAsync();
				RealEstateTypes = await nomenclatureService.GetRealEstateTypesAsync();
			}
			catch (Exception)
			{
				await Instance.AlertAsync("Настъпи грешка. Моля опитайте отново!");
				await App.Navigation.PopAsync();
			}
			IsBusy = false;
		}

		internal void SetSaveSuccessAction(Command command)
		{
			SaveSuccessAction = command;
		}

		private async Task ExecuteSaveClient()
		{
			if (IsBusy)
			{
				return;
			}

			IsBusy = true;

			// An invalid client only sets HasErrors; nothing is sent.
			if (!Client.IsValid())
			{
				HasErrors = true;
			}
			else
			{
				HasErrors = false;
				try
				{
					// Keeping the instance means the returned id lands on the object that was
					// sent, even if Client is replaced during the await.
					var clientToSave = Client;
					var clientId = await clientService.SaveClient(Client);
					clientToSave.Id = clientId;
				}
				catch (Exception)
				{
					// A thrown save clears the id, so the null check below sends it down the same
					// failure path as a save that returned no id.
					Client.Id = null;
				}

				if (Client.Id == null)
				{
					await userDialogs.AlertAsync("Имаше проблем при записа. Моля опитайте отново!");
					// IsBusy is reset here because this early return skips the reset at the end.
					IsBusy = false;
					return;
				}
				// Notifying Client lets bindings see the new Id before the success command runs.
				OnPropertyChanged(nameof(Client));
				SaveSuccessAction.Execute(null);
			}
			IsBusy = false;

		}
	}
}
