/*
 * Loads the user's clients and offers a view of them filtered by free text. Filter's setter raises
 * change events for both Filter and FilteredItems. FilteredItems is recomputed from Items on every
 * read, so a bound list refreshes when either the filter or the loaded collection changes.
 */
using Pelsaza.Organizer.Domains;
using Pelsaza.Organizer.Extensions;
using Pelsaza.Organizer.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using static Acr.UserDialogs.UserDialogs;

namespace Pelsaza.Organizer.ViewModels
{
	public class ClientsViewModel : BaseViewModel
	{
		private readonly IClientService clientService;
		private string filter;
		private bool isListEmpty;

		public ClientsViewModel(IClientService clientService)
		{
			this.clientService = clientService;
			Items = new ObservableCollection<Client>();
			LoadItemsCommand = new Command(async () => await ExecuteLoadItemsCommand());
		}

		public ObservableCollection<Client> Items { get; set; }

		public bool IsListEmpty
		{
			get
			{
				return isListEmpty;
			}
			set
			{
				SetProperty(ref isListEmpty, value);
			}
		}

		public IEnumerable<Client> FilteredItems
		{
			get
			{
				// A client stays in the view if its name, email or phone contains every word of
				// the filter.
				return Items.Where(i => (Contains(i.Name, Filter) || Contains(i.Email, Filter) || Contains(i.Phone, Filter)));
			}
		}

		public string Filter
		{
			get
			{
				return filter ?? string.Empty;
			}
			set
			{
				if (value == filter)
				{
					return;
				}

				filter = value;
				OnPropertyChanged(nameof(Filter));
				OnPropertyChanged(nameof(FilteredItems));
			}
		}

		public Command LoadItemsCommand { get; set; }

		/// <summary>
		/// An empty property returns false before the text is checked, so a field with no value
		/// never matches, even when the filter is empty. A blank filter matches any non-empty
		/// field. Words are split on single spaces and matched case-insensitively: "Central Office"
		/// with text "off cen" gives true. Two spaces in a row produce an empty word, which IndexOf
		/// finds at 0, so it doesn't exclude anything.
		/// </summary>
		public bool Contains(string property, string text)
		{
			if (string.IsNullOrEmpty(property))
			{
				return false;
			}

			if (string.IsNullOrWhiteSpace(text))
			{
				return true;
			}

			var filterWords = text.Split(' ');

			foreach (var filterWord in filterWords)
			{
				if (property.IndexOf(filterWord, StringComparison.OrdinalIgnoreCase) < 0)
				{
					return false;
				}
			}

			return true;
		}

		private async Task ExecuteLoadItemsCommand()
		{
			if (IsBusy)
			{
				return;
			}

			IsBusy = true;

			Items.Clear();
			IsListEmpty = false;

			try
			{
				var items = await clientService.FetchMyClients();
				Items = ObservableExtension.ToObservableCollection(items);
				OnPropertyChanged(nameof(Items));
				OnPropertyChanged(nameof(FilteredItems));
			}
			catch (Exception)
			{
				await Instance.AlertAsync("Настъпи грешка. Моля опитайте отново!");
				// On failure the user is alerted and the page is popped, leaving Items cleared.
				await App.Navigation.PopAsync();
			}
			IsBusy = false;
			// This check runs after both success and failure, so a failed load also shows the
			// empty state.
			if (Items == null || !Items.Any())
			{
				IsListEmpty = true;
			}
		}
	}
}
