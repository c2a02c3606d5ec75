using Pelsaza.Organizer.Common;
using Pelsaza.Organizer.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelsaza.Organizer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PrivacyPolicy : ContentPage
    {
        /// <summary>
        /// Code-behind only loads the XAML; the binding context comes from the Locator resource.
        /// </summary>
        public PrivacyPolicy()
        {
            // Compiled XAML builds the header, headings and policy text here.
            InitializeComponent();
        }
    }
}
