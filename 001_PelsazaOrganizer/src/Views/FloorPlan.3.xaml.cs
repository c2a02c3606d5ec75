using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelsaza.Organizer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FloorPlan : ContentPage
    {

        public FloorPlan()
        {
            // Builds the page from FloorPlan.xaml; this must run before any named element is used.
            InitializeComponent();
        }

        public FloorPlan(string base64)
        {
            InitializeComponent();

        }
    }
}
