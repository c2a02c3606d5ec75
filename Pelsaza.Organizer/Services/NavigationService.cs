using Pelsaza.Organizer.Domains;
using Pelsaza.Organizer.Views;
using System.Linq;
using System.Threading.Tasks;

namespace Pelsaza.Organizer.Services
{
    public class NavigationService : INavigationService
    {
        /// <summary>
        /// Shows the sign-in page, unless it is already on top.
        /// </summary>
        public async Task Unauthorized()
        {
            if (App.Navigation.NavigationStack.LastOrDefault() is LoginPage)
            {
                return;
            }

            await App.Navigation.PushAsync(new LoginPage());
        }
    }
}
