/*
 * Swaps the detail pane of the split-screen master/detail page according to a menu id.
 * NavigateFromMenu maps the id to a new page wrapped in a fresh NavigationPage, makes it the
 * detail, and then hides the master menu. The constructor sets the master to show beside the
 * detail in portrait orientation.
 */
using Pelsaza.Organizer.Models;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelsaza.Organizer.Views
{
    [XamlCompilation( XamlCompilationOptions.Compile )]
    public partial class MainPage : MasterDetailPage
    {
        public MainPage()
        {
            this.InitializeComponent();

            MasterBehavior = MasterBehavior.SplitOnPortrait;
        }

        public async Task NavigateFromMenu( int id )
        {
            NavigationPage navigationPage;

            // The int id is compared against MenuItemType values cast to int, so callers pass the
            // enum's numeric value.
            switch ( id )
            {
                case ( int )MenuItemType.CENTRAL:
                    navigationPage = new NavigationPage( new CentralPage() );
                    break;
                case ( int )MenuItemType.LOGIN:
                    navigationPage = new NavigationPage( new LoginPage() );
                    break;
                case ( int )MenuItemType.PRIVACY_POLICY:
                    navigationPage = new NavigationPage( new PrivacyPolicy() );
                    break;
                case ( int )MenuItemType.ABOUT:
                    navigationPage = new NavigationPage( new AboutPage() );
                    break;
                // Any id outside the four listed cases, including values with no menu entry, falls
                // back to CallLogPage.
                default:
                    navigationPage = new NavigationPage( new CallLogPage() );
                    break;
            }

            if ( navigationPage != null && Detail != navigationPage )
            {
                Detail = navigationPage;

                // Only on Android, the method waits 100 ms after replacing Detail before it closes
                // the master menu.
                if ( Device.RuntimePlatform == "Android" )
                {
                    await Task.Delay( 100 );
                }

                IsPresented = false;
            }
        }
    }
}
