/*
 * Loads the device call log once phone permission is granted and tags each entry against the
 * user's clients by phone number. The result is exposed as a bindable list.
 * ExecuteLoadItemsCommand is public and also wrapped by LoadItemsCommand; IsBusy makes a call that
 * overlaps a running load return at once. Items is replaced by a new collection and has no
 * notifying setter, so the load raises PropertyChanged for Items itself. IsListEmpty tells the
 * view to show an empty state.
 */
using Pelsaza.Organizer.Domains;
using Pelsaza.Organizer.Extensions;
using Pelsaza.Organizer.Models;
using Pelsaza.Organizer.Utils;
using Plugin.Permissions.Abstractions;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Pelsaza.Organizer.ViewModels
{
	public class CallLogViewModel : BaseViewModel
	{
		private readonly ICallLogService callLogService;
		private readonly IClientService clientService;
		private bool isListEmpty;

		public CallLogViewModel(ICallLogService callLogService, IClientService clientService)
		{
			this.callLogService = callLogService;
			this.clientService = clientService;
			Items = new ObservableCollection<CallLogItem>();
			LoadItemsCommand = new Command(async () => await ExecuteLoadItemsCommand());
		}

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

		public ObservableCollection<CallLogItem> Items { get; set; }
		public Command LoadItemsCommand { get; set; }

		public async Task ExecuteLoadItemsCommand()
		{
			if (IsBusy)
				return;

			IsBusy = true;

			try
			{
				var permissionStatus = await PermissionUtils.CheckPermissions(Permission.Phone);
				// A denied permission returns before Items is cleared, so the previous list stays
				// on screen.
				if (permissionStatus != PermissionStatus.Granted)
				{
					IsBusy = false;
					return;
				}
			}
			catch (System.Exception)
			{
				// A failed permission check leaves the list as it was, and a later load tries again.
				IsBusy = false;
				return;
			}

			// Clearing here empties the bound list while the fetch runs. If the fetch fails, the
			// list stays cleared and IsListEmpty stays false.
			Items.Clear();
			IsListEmpty = false;

			try
			{
				var callLogItems = await callLogService.GetCallLogAsync();
				var clients = await clientService.FetchMyClients();

				var mergedCallLogItems = MergeClientsAndCallLog(callLogItems, clients);

				Items = ObservableExtension.ToObservableCollection(mergedCallLogItems);

				// An empty merge result sets IsListEmpty; the check runs only on the success path.
				if (Items == null || !Items.Any())
				{
					IsListEmpty = true;
				}
			}
			catch (System.Exception)
			{
				await Acr.UserDialogs.UserDialogs.Instance.AlertAsync("Настъпи грешка. Моля опитайте отново!");
				await App.Navigation.PopAsync();
			}
			// This runs on both the success and error paths, so bindings always pick up the
			// replaced or cleared collection.
			OnPropertyChanged(nameof(Items));
			IsBusy = false;
		}

		/// <summary>
		/// Changes the given items in place and returns the same sequence. The first client whose
		/// number matches wins, and clients are searched once per entry. A match takes the client's
		/// Id and moves the log's display name into the phone text: phone "0888123456" with display
		/// name "Office" becomes "0888123456 (Office)", and the display name becomes the client's
		/// name. Entries with no match get IsMissingInErp.
		/// </summary>
		private IEnumerable<CallLogItem> MergeClientsAndCallLog(IEnumerable<CallLogItem> callLogItems, IEnumerable<Client> clients)
		{
			foreach (var logItem in callLogItems)
			{
				var existingClient = clients.FirstOrDefault(c => c.HasTheSamePhoneNumber(logItem.Phone));
				if (existingClient != null)
				{
					logItem.Id = existingClient.Id;
					logItem.Phone = $"{logItem.Phone} ({logItem.DisplayName})";
					logItem.DisplayName = existingClient.Name;
				}
				else
				{
					logItem.IsMissingInErp = true;
				}
			}

			return callLogItems;
		}
	}
}
