/*
 * Code-behind for a page that edits a note tied to one real estate item. The constructor resolves
 * a NoteViewModel and a dialog service, gives the view model the item and binds to it. Save and
 * cancel clicks are passed on to the view model's commands. A record button starts and stops
 * recording through press and release handlers, and each handler checks microphone permission
 * before calling the view model.
 */
using Acr.UserDialogs;
using Pelsaza.Organizer.Models;
using Pelsaza.Organizer.ViewModels;
using Pelsaza.Organizer.ViewModels.Base;
using Plugin.Permissions;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelsaza.Organizer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NotePage : ContentPage
    {
        private NoteViewModel viewModel;
        private readonly IUserDialogs userDialogs;


        public NotePage(RealEstate realEstate)
        {
            InitializeComponent();

            // RealEstate is assigned before BindingContext is set, so the bindings read the item
            // as soon as they attach.
            viewModel = ViewModelLocator.Resolve<NoteViewModel>();
            viewModel.RealEstate = realEstate; 
            BindingContext = viewModel;

            userDialogs = ViewModelLocator.Resolve<IUserDialogs>();
        }
        private async void SaveClicked(object sender, EventArgs e)
        {
            await viewModel.ExecuteSaveCommand();
        }

        private async void CancelClicked(object sender, EventArgs e)
        {
            await viewModel.ExecuteCancelCommand();
        }

        private async void RecordPressed(object sender, EventArgs e)
        {
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Microphone);

            // If permission is missing, the else branch requests it. Recording does not start on
            // this press even when the request succeeds, so the user must press again.
            if (status == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
            {
                viewModel.RecordPressed();
            }
            else if (await Organizer.Utils.PermissionUtils.CheckPermissions(Plugin.Permissions.Abstractions.Permission.Microphone) != Plugin.Permissions.Abstractions.PermissionStatus.Granted)
            {
                await userDialogs.AlertAsync("Не е разрешен достъпа до микрофона на устройството");
            }
        }

        private async void RecordReleased(object sender, EventArgs e)
        {
            var status = await CrossPermissions.Current.CheckPermissionStatusAsync(Plugin.Permissions.Abstractions.Permission.Microphone);

            // Permission is checked again so that a release following a refused press never
            // reaches RecordReleased. IsActivityRunning is set first to mark that work is in
            // progress while the recording is handled.
            if (status == Plugin.Permissions.Abstractions.PermissionStatus.Granted)
            {
                viewModel.IsActivityRunning = true;
                viewModel.RecordReleased(); 
            }
            
        }


    }
}
