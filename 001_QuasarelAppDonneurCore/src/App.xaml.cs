/*
 * Hosts the Xamarin.Forms application: it builds an Autofac container of services and view models,
 * then runs startup, deep-link navigation and background/foreground changes through it. The
 * constructor stores the platform registration callback before building the container, because
 * GetContainerBuilder invokes it, and keeps the resulting lifetime scope in the static Container
 * that the other methods resolve from. OnStart starts navigation on the loading screen view model.
 * A deep link either navigates an already initialized navigation service or initializes navigation
 * from the link. On sleep the app-level session is logged out, the time is recorded and the cache
 * is shut down; on resume, a connected user is logged out if the app stayed in the background
 * longer than the configured limit.
 */
using Autofac;
using Quasarel.AppDonneur.Core.Resources;
using Quasarel.AppDonneur.Core.Services;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.ViewModels;
using Quasarel.AppDonneur.Core.Views;
using Dorbetor.Prileno.Framework.Xamarin.Core.DeepLinking;
using Dorbetor.Prileno.Framework.Xamarin.Extensions;
using Dorbetor.Prileno.Framework.Xamarin.Services;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using System;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using static Quasarel.AppDonneur.Core.Configuration.Config;
using Quasarel.AppDonneur.Core.Configuration;

namespace Quasarel.AppDonneur.Core
{
    public partial class App : Application
    {
        public static Uri DeeplinkUri { get; set; }
        public static string AuthDeeplinkUrl { get; set; }
        /// <summary>
        /// Set once in the constructor; both the static and the instance methods below resolve
        /// their services from this scope.
        /// </summary>
        public static ILifetimeScope Container { get; internal set; }
        public bool IsIPhoneWithoutButton { get; set; } = false;
        public HomeView MyTabbedPage { get; set; }

        /// <summary>
        /// Stays null until the first OnSleep; CheckInactiveTimeSpan treats null as never having
        /// slept and skips the logout.
        /// </summary>
        private static DateTime? _inactiveDatetime;
        /// <summary>
        /// Static because the static GetContainerBuilder reads it, so it must be assigned before
        /// that method runs.
        /// </summary>
        private static Action<ContainerBuilder> _platformSpecificRegistration;

        public App(Action<ContainerBuilder> platformSpecificRegistration, Uri deeplink)
        {
            InitializeComponent();

            // This must come before GetContainerBuilder, which invokes the callback to add
            // platform registrations; a null callback is skipped there by ?.Invoke.
            _platformSpecificRegistration = platformSpecificRegistration;

            DeeplinkUri = deeplink;

            TranslateExtension.Init<Labels>();

            var containerBuilder = GetContainerBuilder();

            // Builds the container and opens one lifetime scope. Since every service is registered
            // InstancePerLifetimeScope, each one resolves to a single shared instance for as long
            // as this scope lives.
            Container = containerBuilder.Build().BeginLifetimeScope();

            // On iOS a placeholder NavigationPage in DonorBlue becomes the MainPage at once, so a
            // page exists before OnStart navigation replaces it.
            if (Device.RuntimePlatform == Device.iOS)
            {
                Application.Current.MainPage = new NavigationPage(new Page { BackgroundColor= (Color)Application.Current.Resources["DonorBlue"] }) { BackgroundColor = (Color)Application.Current.Resources["DonorBlue"] };
            }

        }


        public static async Task RequestDeeplink(Uri deeplinkUri)
        {
            // A non-null MainPage means the UI already exists. On iOS the placeholder page set in
            // the constructor also counts.
            bool isAlreadyLaunched = Application.Current?.MainPage != null;

            // The protocol depends on the launch state, and it is configured on the deep link
            // service before any navigation uses the link.
            var deepLinkProtocol = DeeplinkConfig.GetDeepLinkProtocol(isAlreadyLaunched);

            Container.Resolve<IDeepLinkService>().Configure(deepLinkProtocol);

            // IsRegistered guards the Resolve call. An initialized navigation service only
            // navigates; otherwise navigation is built from the link, with the container passed
            // in.
            if (Container.IsRegistered<INavigationService>() && Container.Resolve<INavigationService>().IsInitialized)
            {
                await Container.Resolve<INavigationService>().NavigateToDeepLinkAsync(deeplinkUri);
            }
            else
            {
                await Container.Resolve<INavigationService>().InitializeFromDeeplinkAsync(deeplinkUri, Container);
            }
        }


        internal static ContainerBuilder GetContainerBuilder()
        {
            ContainerBuilder containerBuilder = new ContainerBuilder();
            containerBuilder.RegisterType<AppCenterLogServiceProvider>().InstancePerLifetimeScope().As<ILogProvider>();
            containerBuilder.RegisterType<AppCenterLogService>().InstancePerLifetimeScope().As<ILog>();
            containerBuilder.RegisterType<NavigationService>().InstancePerLifetimeScope().As<INavigationService>();
            containerBuilder.RegisterType<ViewModelManager>().InstancePerLifetimeScope().As<IViewModelManager>();
            containerBuilder.RegisterType<AkavacheCacheService>().InstancePerLifetimeScope().As<ICacheService>();
            containerBuilder.RegisterType<DeepLinkService>().InstancePerLifetimeScope().As<IDeepLinkService>();
            containerBuilder.RegisterType<AkavacheCacheService>().InstancePerLifetimeScope().As<ICacheService>();
            containerBuilder.RegisterType<DataValidatorService>().InstancePerLifetimeScope().As<IDataValidatorService>();
            containerBuilder.RegisterType<MonRdvWebDonneurService>().InstancePerLifetimeScope().As<IMonRdvWebDonneurService>();
            containerBuilder.RegisterType<MonRDVService>().InstancePerLifetimeScope().As<IMonRDVService>();
            containerBuilder.RegisterType<NewsService>().InstancePerLifetimeScope().As<INewsService>();
            containerBuilder.RegisterType<QuestionService>().InstancePerLifetimeScope().As<IQuestionService>();
            containerBuilder.RegisterType<PopupService>().InstancePerLifetimeScope().As<IPopupService>();
            containerBuilder.RegisterType<FAQService>().InstancePerLifetimeScope().As<IFAQService>();
            containerBuilder.RegisterType<ShareService>().InstancePerLifetimeScope().As<IShareService>();
            containerBuilder.RegisterType<CMSService>().InstancePerLifetimeScope().As<ICMSService>();
            containerBuilder.RegisterType<OpenIdAuthentificationService>().InstancePerLifetimeScope().As<IAuthentificationService>();
            containerBuilder.RegisterType<ViewService>().InstancePerLifetimeScope().As<IViewService>();
            containerBuilder.RegisterType<EmbeddedResourcesService>().InstancePerLifetimeScope().As<IEmbeddedResourcesService>();
            containerBuilder.RegisterType<IgnLook4Service>().InstancePerLifetimeScope().As<IIgnLook4Service>();
            containerBuilder.RegisterType<AppPropertiesService>().InstancePerLifetimeScope().As<IAppPropertiesService>();
            containerBuilder.RegisterType<YourOwnUrlShortenerService>().InstancePerLifetimeScope().As<IYourOwnUrlShortenerService>();
            containerBuilder.RegisterType<TestimonyService>().InstancePerLifetimeScope().As<ITestimonyService>();
            containerBuilder.RegisterType<MustUpgradeService>().InstancePerLifetimeScope().As<IMustUpgradeService>();
            containerBuilder.RegisterType<LocationService>().InstancePerLifetimeScope().As<ILocationService>();
            containerBuilder.RegisterType<OpenIdUserAuthentificationService>().InstancePerLifetimeScope().As<IUserAuthentificationService>();
            containerBuilder.RegisterType<OidcTokenService>().InstancePerLifetimeScope().As<IOidcTokenService>();
            containerBuilder.RegisterType<OidcService>().InstancePerLifetimeScope().As<IOidcService>();
            containerBuilder.RegisterType<ContreIndicationService>().InstancePerLifetimeScope().As<IContreIndicationService>();
            containerBuilder.RegisterType<AppCenterAnalyticsService>().InstancePerLifetimeScope().As<IAnalyticsService>();
            containerBuilder.RegisterType<SettingsService>().InstancePerLifetimeScope().As<ISettingsService>();
            containerBuilder.RegisterType<PodcastService>().InstancePerLifetimeScope().As<IPodcastService>();
            containerBuilder.RegisterType<ImageDownloadService>().InstancePerLifetimeScope().As<IImageDownloadService>();
            containerBuilder.RegisterType<ImageRotateService>().InstancePerLifetimeScope().As<IImageRotateService>();
            containerBuilder.RegisterType<ProfileService>().InstancePerLifetimeScope().As<IProfileService>();
            containerBuilder.RegisterType<PlaceService>().InstancePerLifetimeScope().As<IPlaceService>();

            // Scans the executing assembly for every type whose name ends in "ViewModel" and
            // registers each one as itself with Autofac's default instance-per-dependency
            // lifetime, which is how LoadingScreenViewModel becomes resolvable.
            var viewModels = Assembly.GetExecutingAssembly().GetTypes().Where(t => t.Name.EndsWith("ViewModel")).ToArray();
            containerBuilder.RegisterTypes(viewModels);
            // Runs last, and in Autofac a later registration of a service becomes its default, so
            // platform code can override the shared registrations above.
            _platformSpecificRegistration?.Invoke(containerBuilder);
            return containerBuilder;
        }

        protected override async void OnStart()
        {
            // The handler is subscribed before launching, so exceptions raised during startup are
            // logged.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            await LaunchApp();
        }

        protected override void OnSleep()
        {
            // Runs the async logout on a pool thread and blocks until it finishes, so the session
            // is closed before the app is suspended.
            Task.Run(async () => await Container.Resolve<IAuthentificationService>().LogoutAsAppAsync()).Wait();
            _inactiveDatetime = DateTime.Now;
            // Unsubscribing here balances the += in OnResume, so repeated sleep/resume cycles
            // never attach the handler twice.
            AppDomain.CurrentDomain.UnhandledException -= CurrentDomain_UnhandledException;
            ShutdownStorage();
            Container.Resolve<ILog>().Log(Dorbetor.Prileno.Framework.Xamarin.Models.LogLevel.Information, () => "App Enters Background");
        }

        protected override void OnResume()
        {
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            CheckInactiveTimeSpan();
        }

        public async Task NavigateIntoTabbedPage(int pageID)
        {
            // The switch does nothing if the tabbed page is null, the index is out of range, or
            // the tab is already current. For example, with 3 children and current index 1, pageID
            // 1 or 3 does nothing and pageID 2 switches.
            if (MyTabbedPage!=null && pageID >= 0 && pageID < MyTabbedPage.Children.Count && pageID != MyTabbedPage.Children.IndexOf(MyTabbedPage.CurrentPage))
            {
                MyTabbedPage.CurrentPage = MyTabbedPage.Children[pageID];
                MyTabbedPage.ForceUpdate = true;
                // After switching, the page is laid out again within its current bounds.
                MyTabbedPage.Layout(MyTabbedPage.Bounds);
            }
        }

        protected override async void OnAppLinkRequestReceived(Uri uri)
        {

            Container.Resolve<ILog>().Log(Dorbetor.Prileno.Framework.Xamarin.Models.LogLevel.Information, () => "App Enters Foreground");
            await RequestDeeplink(uri);
        }


        private async Task LaunchApp()
        {
            // Navigation starts with LoadingScreenViewModel as the first screen and is given the
            // container for resolving later pages.
            await Container.Resolve<INavigationService>().InitializeAsync<LoadingScreenViewModel>(Container);
        }

        private void CheckInactiveTimeSpan()
        {
            var profileService = Container.Resolve<IProfileService>();
            var authService = Container.Resolve<IAuthentificationService>();

            var currentDatetime = DateTime.Now;

            // Subtracting the nullable time gives a TimeSpan?, and a null value never compares
            // greater. Example: with a 10-minute limit and 15 minutes spent in the background, a
            // connected profile is logged out.
            if ((_inactiveDatetime != null && (currentDatetime - _inactiveDatetime > Config.AppConfig.MaxAuthenticatedInBackgroundTimeSpan)) && profileService.IsConnected)
            {
                authService.LogoutAsUserAsync();
            }
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            ILog loggingService = Container.Resolve<ILog>();
            // ExceptionObject is cast with "as", so an object that is not an Exception is logged
            // with a null exception.
            loggingService?.Log(Dorbetor.Prileno.Framework.Xamarin.Models.LogLevel.Error, () => "Quasarel.AppDonneur : Error", e.ExceptionObject as Exception);
        }

        private static void ShutdownStorage()
        {
            // Blocks the caller until the cache service finishes shutting down; OnSleep logs only
            // after this returns.
            Task.Run(async () => await Container.Resolve<ICacheService>().Shutdown()).Wait();
        }
    }
}
