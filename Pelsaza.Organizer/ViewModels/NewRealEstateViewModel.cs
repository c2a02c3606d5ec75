/*
 * Form model for creating a real-estate offer, built on the same pattern as the client form but
 * with a third list of offer visibility types. The save validates RealEstate, calls
 * CreateRealEstate, and stores the returned id on the instance that was sent. It then runs the
 * success command set through SetSaveSuccessAction. On failure it only shows an alert: the page
 * stays open and the offer's Id is left unchanged.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Pelsaza.Organizer.Domains;
using Pelsaza.Organizer.Models;
using Xamarin.Forms;
using static Acr.UserDialogs.UserDialogs;

namespace Pelsaza.Organizer.ViewModels
{
	public class NewRealEstateViewModel : BaseViewModel
	{
		private readonly IRealEstateService realEstateService;
		private readonly INomenclatureService nomenclatureService;
		private bool hasErrors;

		private RealEstate realEstate;
		private IEnumerable<Nomenclature> offerTypes;
		private IEnumerable<Nomenclature> realEstateTypes;
		private IEnumerable<Nomenclature> offerVisibilityTypes;

		public NewRealEstateViewModel(IRealEstateService realEstateService, INomenclatureService nomenclatureService)
		{
			this.realEstateService = realEstateService;
			this.nomenclatureService = nomenclatureService;

			// Empty lists give bindings something to show before LoadNomenclatures fills them.
			OfferTypes = new List<Nomenclature>();
			RealEstateTypes = new List<Nomenclature>();
			OfferVisibilityTypes = new List<Nomenclature>();

			ExecuteSaveRealEstateCommand = new Command(async () => await ExecuteSaveRealEstate());
		}

		public Command ExecuteSaveRealEstateCommand { get; set; }

		public Command SaveSuccessAction { get; private set; }

		public RealEstate RealEstate
		{
			get
			{
				return realEstate;
			}
			set
			{
				if (value == realEstate)
				{
					return;
				}

				realEstate = value;
				OnPropertyChanged(nameof(RealEstate));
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

		public IEnumerable<Nomenclature> OfferVisibilityTypes
		{
			get
			{
				return offerVisibilityTypes;
			}
			set
			{
				if (value == offerVisibilityTypes)
				{
					return;
				}

				offerVisibilityTypes = value;
				OnPropertyChanged(nameof(OfferVisibilityTypes));
			}
		}

		/// <summary>
		/// Declared async void, so callers can't await it. Offer and real-estate types are fetched
		/// one after the other. Any failure alerts the user and pops the page, leaving later lists
		/// unloaded.
		/// </summary>
		public async void LoadNomenclatures()
		{
			IsBusy = true;
			try
			{
				OfferTypes = await nomenclatureService.GetOfferTypesAsync();
				RealEstateTypes = await nomenclatureService.GetRealEstateTypesAsync();
				// The visibility list is assigned directly with no await.
				OfferVisibilityTypes = nomenclatureService.GetOfferVisibilityTypesAsync();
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

		private async Task ExecuteSaveRealEstate()
		{
			if (IsBusy)
			{
				return;
			}

			IsBusy = true;

			// An invalid offer only sets HasErrors; no request is made.
			if (!RealEstate.IsValid())
			{
				HasErrors = true;
			}
			else
			{
				HasErrors = false;
				try
				{
					// Keeping the instance means the id lands on the object that was sent, even if
					// RealEstate is replaced during the await.
					var realEstateToSave = RealEstate;
					var realEstateId = await realEstateService.CreateRealEstate(RealEstate);
					// A failed request gives no id: the offer was not saved.
					if (realEstateId == null)
					{
						throw new InvalidOperationException("The offer was not saved.");
					}
					realEstateToSave.Id = realEstateId;
					OnPropertyChanged(nameof(RealEstate));
					// The success command runs inside the try, so an exception it throws also ends
					// in the error alert.
					SaveSuccessAction.Execute(null);
				}
				catch (Exception)
				{
					await Instance.AlertAsync("Настъпи грешка. Моля опитайте отново!");
				}
			}
			// The busy flag is cleared on every path, including validation errors and failed
			// saves.
			IsBusy = false;

		}
	}
}
