/*
 * Login screen that wipes any stored OAuth token, binds to a resolved LoginViewModel, and runs
 * authentication when Enter is pressed in the password field.
 */
using Pelsaza.Organizer.ViewModels;
using Xamarin.Forms;
using Pelsaza.Organizer.ViewModels.Base;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace Pelsaza.Organizer.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LoginPage : ContentPage
	{
		private LoginViewModel viewModel;

		public LoginPage()
		{
            // Constructing the page discards the previous session's token.
            SecureStorage.Remove("oauth_token");

			InitializeComponent();
			BindingContext = viewModel = ViewModelLocator.Resolve<LoginViewModel>();

			UsernameEntry.Completed += (sender, args) => PasswordEntry.Focus();
			PasswordEntry.Completed += (sender, args) => viewModel.AuthenticateCommand.Execute(null);
		}

		/// <summary>
		/// Returning true consumes the back press, so the user cannot leave this page.
		/// </summary>
		protected override bool OnBackButtonPressed() => true;
	}
}
