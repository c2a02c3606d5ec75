/*
 * Builds one static TinyIoC container when the class is first used, and lets XAML views get their
 * view model by setting an attached property. The static constructor registers view models and
 * shared services, then picks configuration and data services by build and API: mock services for
 * a debug build on a non-staging API, web services otherwise. When the attached property changes
 * on an element, the view's type name is mapped to a view model type name, which is resolved from
 * the same container and set as the BindingContext. Resolve and RegisterSingleton give other code
 * access to that container.
 */
using Pelsaza.Organizer.Domains;
using Pelsaza.Organizer.Domains.Infrastructure;
using Pelsaza.Organizer.Mock;
using Pelsaza.Organizer.Mock.Infrastructure;
using Pelsaza.Organizer.Models;
using Pelsaza.Organizer.Services;
using Pelsaza.Organizer.Services.Configurations;
using Pelsaza.Organizer.WebService;
using System;
using System.Globalization;
using System.Reflection;
using TinyIoC;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Pelsaza.Organizer.ViewModels.Base
{
    public static class ViewModelLocator
    {
        /// <summary>
        /// Shared by all static members; the static constructor creates it before any of them can
        /// run.
        /// </summary>
        private static TinyIoCContainer _container;

        /// <summary>
        /// Attached property with default false; any change to it runs OnAutoWireViewModelChanged.
        /// </summary>
        public static readonly BindableProperty AutoWireViewModelProperty =
            BindableProperty.CreateAttached("AutoWireViewModel", typeof(bool), typeof(ViewModelLocator), false, propertyChanged: OnAutoWireViewModelChanged);

        public static bool GetAutoWireViewModel(BindableObject bindable)
        {
            return (bool)bindable.GetValue(AutoWireViewModelProperty);
        }

        public static void SetAutoWireViewModel(BindableObject bindable, bool value)
        {
            bindable.SetValue(AutoWireViewModelProperty, value);
        }

        // Construct a ViewModelLocator that sets up default instances
        // of view models and services

        static ViewModelLocator()
        {
            _container = new TinyIoC.TinyIoCContainer();

            // View models
            _container.Register<CallLogViewModel>();
            _container.Register<ClientsViewModel>();
            _container.Register<NoteViewModel>();
            _container.Register<ImageViewModel>();

            // Services
            _container.Register<ILoggerService, LoggerService>();
            _container.Register<INavigationService, NavigationService>();
            // Stores the instance DependencyService returns at this point, rather than a type to
            // build later.
            _container.Register<ICallLogService>(DependencyService.Get<ICallLogService>());

            // Registered before either branch because SetServices resolves it.
            RegisterSingleton<IHttpClientService, HttpClientService>();

            if (App.CurrentBuild == Constants.DebugBuild)
            {
                if (App.ActiveApi == Constants.StagingApi)
                {
                    RegisterSingleton<IConfigurationService, StagingConfigurationService>();
                    // Must come after the configuration singleton above, since SetServices
                    // resolves IConfigurationService immediately.
                    SetServices();
                }
                else
                {
                    RegisterSingleton<IConfigurationService, ConfigurationService>();
                    _container.Register<INotesService, NotesServiceMock>();
                    _container.Register<IUsersService, Pelsaza.Organizer.Droid.Services.UsersServiceMock>();
                    _container.Register<IClientService, ClientServiceMock>();
                    _container.Register<IRealEstateService, RealEstateServiceMock>();
                    _container.Register<IImageService, ImageServiceMock>();
                    _container.Register<ISpeechService, SpeechServiceMock>();
                    _container.Register<INomenclatureService, NomenclatureServiceMock>();
                }
            }
            else
            {
                RegisterSingleton<IConfigurationService, ProdConfigurationService>();
                SetServices();
            }

            _container.Register<Acr.UserDialogs.IUserDialogs>((c, namedParameters) => Acr.UserDialogs.UserDialogs.Instance);
        }

        private static void SetServices()
        {
            // Both are resolved once here and captured by every factory below, so all web services
            // share this configuration and HTTP client.
            var configuration = Resolve<IConfigurationService>();
            var httpClientService = Resolve<IHttpClientService>();

            // Each factory reads the oauth_token from SecureStorage, waiting on the task, every
            // time it runs, so a service gets whatever token is stored when it is built.
            _container.Register<INotesService>((c, namedParameters) => new NotesService(configuration, httpClientService, SecureStorage.GetAsync("oauth_token").Result));
            _container.Register<IUsersService>((c, namedParameters) => new UsersService(configuration, httpClientService, SecureStorage.GetAsync("oauth_token").Result));
            _container.Register<IClientService>((c, namedParameters) => new Pelsaza.Organizer.WebService.ClientService(configuration, httpClientService, SecureStorage.GetAsync("oauth_token").Result));
            _container.Register<IRealEstateService>((c, namedParameters) => new RealEstateService(configuration, httpClientService, SecureStorage.GetAsync("oauth_token").Result));
            _container.Register<IImageService>((c, namedParameters) => new ImageService(configuration, httpClientService, SecureStorage.GetAsync("oauth_token").Result));
            _container.Register<ISpeechService>((c, namedParameters) => new SpeechService(configuration, httpClientService, SecureStorage.GetAsync("oauth_token").Result));
            _container.Register<INomenclatureService>((c, namedParameters) => new NomenclatureService(configuration, httpClientService, SecureStorage.GetAsync("oauth_token").Result));
        }

        public static void RegisterSingleton<TInterface, T>() where TInterface : class where T : class, TInterface
        {
            // The container hands out one shared instance of T for every resolve of TInterface.
            _container.Register<TInterface, T>().AsSingleton();
        }

        public static T Resolve<T>() where T : class
        {
            return _container.Resolve<T>();
        }

        private static void OnAutoWireViewModelChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = bindable as Element;
            if (view == null)
            {
                return;
            }

            var viewType = view.GetType();
            // E.g. "Pelsaza.Organizer.Views.ClientsView" in assembly A becomes
            // "Pelsaza.Organizer.ViewModels.ClientsViewModel, A"; the view model name is the view
            // name plus "Model".
            var viewName = viewType.FullName.Replace(".Views.", ".ViewModels.");
            var viewAssemblyName = viewType.GetTypeInfo().Assembly.FullName;
            var viewModelName = string.Format(CultureInfo.InvariantCulture, "{0}Model, {1}", viewName, viewAssemblyName);

            var viewModelType = Type.GetType(viewModelName);
            // A view with no matching view model type keeps whatever BindingContext it already
            // had.
            if (viewModelType == null)
            {
                return;
            }
            // The view model comes from the same container, so its constructor dependencies are
            // the services registered above.
            var viewModel = _container.Resolve(viewModelType);
            view.BindingContext = viewModel;
        }
    }
}
