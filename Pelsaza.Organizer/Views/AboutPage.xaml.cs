/*
 * Code-behind of the About page: it builds the view defined in XAML, then takes its view model
 * from ViewModelLocator as the binding context.
 */
using Pelsaza.Organizer.ViewModels;
using Pelsaza.Organizer.ViewModels.Base;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelsaza.Organizer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutPage : ContentPage
    {
        public AboutPage()
        {
            InitializeComponent();
            BindingContext = ViewModelLocator.Resolve<AboutViewModel>();
        }
    }
}
