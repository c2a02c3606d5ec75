/*
 * Drives the sign-in screen and the terms-acceptance prompt, raising its own PropertyChanged
 * events instead of inheriting BaseViewModel. A sign-in stores the token, username and password in
 * SecureStorage, then makes the call log the main page's detail and pops the login page.
 * Acceptance of the terms is kept as a SecureStorage key and read back once in the constructor.
 * IsBusy controls whether AuthenticateCommand can run, so a sign-in cannot start while another is
 * in progress.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using Pelsaza.Organizer.Domains;
using Pelsaza.Organizer.Domains.Infrastructure;
using Pelsaza.Organizer.Views;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Pelsaza.Organizer.ViewModels
{
	public class LoginViewModel : INotifyPropertyChanged
	{
		private string _email;
		private string _password;
		private bool _areCredentialsInvalid;
		private bool _isBusy;
		private bool _hasAcceptedTerms;

		private IUsersService userService;

		public LoginViewModel(IUsersService userService)
		{
			this.userService = userService;

			// Waits synchronously for SecureStorage; any non-empty stored value counts as
			// accepted.
			HasAcceptedTerms = !string.IsNullOrEmpty(SecureStorage.GetAsync("accepted_terms").Result);

			AuthenticateCommand = new Command(async () =>
			{
				IsBusy = true;

				try
				{
					var oauthToken = await GetLoginToken(Email, Password);
					// A null or empty token means the credentials were refused. The flag stays set
					// until the next attempt clears it.
					AreCredentialsInvalid = string.IsNullOrEmpty(oauthToken);

					if (AreCredentialsInvalid)
					{
						IsBusy = false;
						return;
					}
					await SecureStorage.SetAsync("oauth_token", oauthToken);
					await SecureStorage.SetAsync("username", Email);
					await SecureStorage.SetAsync("password", Password);
					((FlyoutPage)App.ApplicationMainPage).Detail = new NavigationPage(new CallLogPage());
					await App.Navigation.PopAsync();
				}
				catch (Exception)
				{
					await UserDialogs.Instance.AlertAsync("Настъпи грешка. Моля опитайте отново!");
				}
				IsBusy = false;
			}, () => !IsBusy);

			AcceptTermsCommand = new Command(async () =>
			{
				// The key is written before the flag changes, so acceptance holds across launches
				// through the constructor's read.
				await SecureStorage.SetAsync("accepted_terms", "true");
				HasAcceptedTerms = true;
			}, () => !HasAcceptedTerms);

			RejectTermsCommand = new Command(async () =>
			{
				// Rejecting removes the stored acceptance and then asks the process to close its
				// main window.
				SecureStorage.Remove("accepted_terms");
				HasAcceptedTerms = false;
				Process.GetCurrentProcess().CloseMainWindow();
			}, () => !HasAcceptedTerms);

			AreCredentialsInvalid = false;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public ICommand AuthenticateCommand { get; set; }

		public ICommand AcceptTermsCommand { get; set; }

		public ICommand RejectTermsCommand { get; set; }

		public bool HasAcceptedTerms
		{
			get => _hasAcceptedTerms; set
			{
				if (value == _hasAcceptedTerms)
				{
					return;
				}

				_hasAcceptedTerms = value; OnPropertyChanged(nameof(HasAcceptedTerms));
			}
		}

		public string Email
		{
			get => _email; set
			{
				if (value == _email)
				{
					return;
				}

				_email = value; OnPropertyChanged(nameof(Email));
			}
		}

		public string Password
		{
			get => _password; set
			{
				if (value == _password)
				{
					return;
				}

				_password = value; OnPropertyChanged(nameof(Password));
			}
		}

		/// <summary>
		/// The setter calls ChangeCanExecute on AuthenticateCommand, so IsBusy must not change
		/// before the constructor has created that command.
		/// </summary>
		public bool IsBusy
		{
			get => _isBusy; set
			{
				if (value == _isBusy)
				{
					return;
				}

				_isBusy = value; OnPropertyChanged(nameof(IsBusy));
				// Signing in is offered again only when the running sign-in ends.
				((Command)AuthenticateCommand).ChangeCanExecute();
			}
		}

		public bool AreCredentialsInvalid
		{
			get => _areCredentialsInvalid;
			set
			{
				if (value == _areCredentialsInvalid)
				{
					return;
				}

				_areCredentialsInvalid = value; OnPropertyChanged(nameof(AreCredentialsInvalid));
			}
		}

		protected virtual void OnPropertyChanged(string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		private async Task<string> GetLoginToken(string email, string password)
		{
			return await userService.GetLoginToken(email, password);
		}
	}
}
