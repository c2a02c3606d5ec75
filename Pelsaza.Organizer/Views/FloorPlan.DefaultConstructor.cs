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
            // Builds the page in code (FloorPlan.Layout.cs); this must run before any named element is used.
            InitializeComponent();
        }
    }
}
