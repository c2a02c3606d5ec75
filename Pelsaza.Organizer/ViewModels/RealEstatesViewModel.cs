/*
 * Loads one client's real estates into a bindable list for a page. SetClient must be called before
 * the load command runs, because loading reads Client.Id; the page title follows the client's
 * name. A failed or null fetch shows an error and navigates back, and IsListEmpty flags a load
 * that succeeded but returned nothing.
 */
using Acr.UserDialogs;
using Pelsaza.Organizer.Domains;
using Pelsaza.Organizer.Extensions;
using Pelsaza.Organizer.Models;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Pelsaza.Organizer.ViewModels
{
    public class RealEstatesViewModel : BaseViewModel
    {
        private readonly IRealEstateService realEstateService;

        public RealEstatesViewModel(IRealEstateService realEstateService)
        {
            this.realEstateService = realEstateService;
            Items = new ObservableCollection<RealEstate>();
            LoadItemsCommand = new Command(async () => await ExecuteLoadItemsCommand());
        }

        public bool IsListEmpty
        {
            get => isListEmpty;
            set
            {
                // SetProperty stores the value and raises the change notification for bindings.
                SetProperty(ref isListEmpty, value);
            }
        }

        public ObservableCollection<RealEstate> Items { get; set; }
        public Command LoadItemsCommand { get; set; }
        public Client Client { get; set; }
        public string PageTitle
        {
            get
            {
                return Client != null ? Client.Name : "Имоти";
            }
        }

        public void SetClient(Client client)
        {
            Client = client;
            OnPropertyChanged(nameof(Client));
            // PageTitle is derived from Client, so it is raised together with it.
            OnPropertyChanged(nameof(PageTitle));
        }

        bool isListEmpty;

        private async Task ExecuteLoadItemsCommand()
        {
            // A load already in progress makes further calls return at once.
            if (IsBusy)
                return;

            IsBusy = true;

            Items.Clear();
            IsListEmpty = false;
            try
            {
                var items = await realEstateService.FetchRealEstatesForClient(Client.Id);
                if (items == null)
                {
                    // A null result is turned into an exception so it takes the same
                    // alert-and-go-back path as a failed fetch.
                    throw new NullReferenceException();
                }

                // Items is replaced by a new collection rather than filled, so the change raised
                // below lets bindings pick up the new instance.
                Items = items.ToObservableCollection();
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.Alert(new AlertConfig
                {
                    OkText = "Добре",
                    Message = "Настъпи грешка, моля опитайте отново.",
                    Title = "Грешка",
                });
                await App.Navigation.PopAsync();
                return;
            }

            OnPropertyChanged(nameof(Items));
            IsBusy = false;
            // IsListEmpty was reset before the fetch, so it becomes true only when this load
            // returned no items.
            if (Items == null || !Items.Any())
            {
                IsListEmpty = true;
            }
        }
    }
}
