/*
 * Code-behind for the login form that moves focus to the password field when the username is
 * completed, and runs the view model's authenticate command when the password is completed.
 */
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelsaza.Organizer.Views
{
    public partial class LoginPage : ContentPage
    {
        void UsernameEntry_Completed( object sender, EventArgs args )
        {
            PasswordEntry.Focus();
        }

        void PasswordEntry_Completed( object sender, EventArgs args )
        {
            viewModel.AuthenticateCommand.Execute( null );
        }
    }
}
