/*
 * Shows a page for one real estate id: the constructor resolves an ImageViewModel from the
 * locator, binds the page to it and hands it the page's navigation and the id, and the save
 * handler runs its save command.
 */
using Pelsaza.Organizer.ViewModels;
using Pelsaza.Organizer.ViewModels.Base;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelsaza.Organizer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ImagesPage : ContentPage
    {
        private bool isNavigating = false;
        private ImageViewModel viewModel;

       
        public ImagesPage(string realEstateId)
        {
            InitializeComponent();
            BindingContext = viewModel = ViewModelLocator.Resolve<ImageViewModel>();
            viewModel.Navigation = Navigation;
            viewModel.RealEstateId = realEstateId;
        }

        private void SaveClicked(object sender, EventArgs e)
        {
            // The flag is set only around the Execute call, so a click arriving during it is
            // skipped.
            if (!isNavigating)
            {
                isNavigating = true;
                viewModel.ExecuteSaveCommand.Execute(null);
                isNavigating = false;
            }
        }
    }
}
