/*
 * Builds the side menu from four fixed entries and turns each selection into navigation. Choosing
 * the LOGIN entry pushes a new LoginPage onto this page's own navigation stack. Any other entry
 * passes its numeric id to MainPage.NavigateFromMenu. That MainPage is found as the current page
 * of the application's root NavigationPage.
 */
using Pelsaza.Organizer.Models;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelsaza.Organizer.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuPage : ContentPage
    {
        List<HomeMenuItem> menuItems;

        public MenuPage()
        {
            InitializeComponent();

            menuItems = new List<HomeMenuItem>
            {
                new HomeMenuItem {Id = MenuItemType.CENTRAL, Title="Начало" },
                new HomeMenuItem {Id = MenuItemType.PRIVACY_POLICY, Title="Privacy Policy" },
                new HomeMenuItem {Id = MenuItemType.ABOUT, Title="За нас" },
                new HomeMenuItem {Id = MenuItemType.LOGIN, Title="Изход" }
            };

            ListViewMenu.ItemsSource = menuItems;
            // The first item is selected before the handler is attached below, so this initial
            // selection does not run the lambda.
            ListViewMenu.SelectedItem = menuItems[0];
            ListViewMenu.ItemSelected += async (sender, e) =>
            {
                // The event also fires with a null item when the selection is cleared, and that
                // case is ignored here.
                if (e.SelectedItem == null)
                    return;

                var id = (int)((HomeMenuItem)e.SelectedItem).Id;

                if (((HomeMenuItem)e.SelectedItem).Id == MenuItemType.LOGIN)
                {
                    await this.Navigation.PushAsync(new LoginPage());

                    return;
                }

                await (RootPage.CurrentPage as MainPage).NavigateFromMenu(id);
            };
        }

        /// <summary>
        /// This evaluates to null when the application's MainPage is not a NavigationPage.
        /// </summary>
        NavigationPage RootPage => Application.Current.MainPage as NavigationPage;
    }
}
