using Pelsaza.Organizer.Domains;
using Pelsaza.Organizer.Domains.Infrastructure;
using Pelsaza.Organizer.ViewModels.Base;
using Xamarin.Forms;

namespace Pelsaza.Organizer.Views
{
    /// <summary>
    /// The ERP web site, opened with the session cookie that the sign-in call stored.
    /// </summary>
    public class ErpPage : ContentPage
    {
        public ErpPage()
        {
            Title = "ERP";
            Content = new WebView
            {
                Source = ViewModelLocator.Resolve<IConfigurationService>().Endpoints.SignIn,
                Cookies = ViewModelLocator.Resolve<IHttpClientService>().Cookies,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
            };
        }
    }
}
