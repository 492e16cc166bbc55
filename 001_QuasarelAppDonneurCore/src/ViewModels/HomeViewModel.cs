/*
 * Backs the home screen that hosts tabbed navigation pages. It holds the current tab's navigation
 * page and index and decides how the hardware back key is handled. CurrentNavigationPage,
 * CurrentNavigationPageIndex and SelectIndexInteraction are set from outside this class, and the
 * back handler reads all three.
 */
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Services;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.ViewModels.Core;
using Quasarel.AppDonneur.Core.Views;
using Rg.Plugins.Popup.Services;
using Dorbetor.Prileno.Framework.Xamarin.Core.Enums;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using Dorbetor.Prileno.Framework.Xamarin.ViewModels;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.ViewModels
{
    public class HomeViewModel : QuasarelViewModelBase
    {
        private readonly IProfileService _profileService;
        private readonly IAuthentificationService _authentificationService;
        private readonly IMustUpgradeService _mustUpgradeService;
        private readonly ILocalNotificationService _localNotificationService;

        public HomeViewModel(INavigationService navigationService,
            ILogProvider logProvider,
            IProfileService profileService,
            IAuthentificationService authentificationService,
            IMustUpgradeService mustUpgradeService,
            ILocalNotificationService localNotificationService) : base(logProvider, navigationService)
        {
            _profileService = profileService;
            _authentificationService = authentificationService;
            _mustUpgradeService = mustUpgradeService;
            _localNotificationService = localNotificationService;
        }
        public IInteraction<int> SelectIndexInteraction { get; set; }

        public string Message => "Test QUASAREL AppDonneur";

        public override string Title => "Accueil";

        /// <summary>
        /// Read from the profile service on each access; this class raises no change notification
        /// for it.
        /// </summary>
        public bool IsProfileLoaded => _profileService.IsConnected;

        private NavigationPage _currentNavigationPage;
        public NavigationPage CurrentNavigationPage
        {
            get => _currentNavigationPage;
            set => SetProperty(ref _currentNavigationPage, value);
        }

        private int _currentNavigationPageIndex;
        public int CurrentNavigationPageIndex
        {
            get => _currentNavigationPageIndex;
            set => SetProperty(ref _currentNavigationPageIndex, value);
        }

        public override Task InitializeAfterNavigationAsync()
        {
            return Task.CompletedTask;
        }

        public override Task InitializeBeforeNavigationAsync()
        {
            return Task.CompletedTask;
        }

        public override bool OnBackKeyPressed(BackKeyPressedSource source, object parameter = null)
        {
            // On any tab other than the first whose page is at its root, back switches to tab 0
            // instead of leaving. Index 2 with stack depth 1 selects tab 0 and consumes the key.
            if (CurrentNavigationPageIndex != 0 && CurrentNavigationPage.StackDepth <= 1)
            {
                SelectIndexInteraction.Raise(0);
                return true;
            }

            // Otherwise the key goes to the current tab's visible page; with no page it returns
            // false, so the key is not reported as handled.
            return _currentNavigationPage?.CurrentPage?.SendBackButtonPressed() ?? false;
        }
    }
}
