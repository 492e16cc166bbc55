/*
 * Backs a developer settings screen whose commands each trigger one test action. The actions show
 * or schedule local notifications, open each popup variant with sample text, share the push
 * registration token and last notification content, or navigate to two other screens. Every
 * command property forwards to a private method or a popup service call, and both initialization
 * hooks complete immediately. Notifications get an id, an optional ShowDate for a delay, and
 * sometimes a DeepLink. Two fixed ids let a later call cancel or replace an earlier notification.
 */
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.Views.PopupsViews;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using Dorbetor.Prileno.Framework.Xamarin.ViewModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.ViewModels
{
    public class DeveloperSettingsViewModel :
        ViewModelBase
    {
        #region Constructors

        public DeveloperSettingsViewModel(
            ILogProvider logProvider,
            INavigationService navigationService,
            ILocalNotificationService localNotificationService,
            IFirebaseNotificationService firebaseNotificationService,
            IShareService shareService,
            IPopupService popupService)
            : base(logProvider, navigationService)
        {
            _localNotificationService = localNotificationService;
            _firebaseNotificationService = firebaseNotificationService;
            _shareService = shareService;
            _popupService = popupService;
        }

        #endregion

        #region Properties

        private readonly ILocalNotificationService _localNotificationService;
        private readonly IFirebaseNotificationService _firebaseNotificationService;
        private readonly IShareService _shareService;

        private readonly IPopupService _popupService;

        #endregion

        #region ViewModelBase properties

        public override string Title
        {
            get => "Options de dévelopement";
        }

        #endregion

        #region Commands

        public ICommand ShareNotifContentAndTokenCommand
        {
            // Each read of a command property in this class creates a new Command instance; none
            // is cached.
            get => new Command(async () =>
            {
                await ShareNotifContentAndToken();
            });
        }

        public ICommand SendEligibilityNotification
        {
            get => new Command(() =>
            {
                SendEligibilityLocalNotification();
            });
        }

        public ICommand SendInstanLocalNotificationCommand
        {
            get => new Command(() =>
            {
                SendInstanLocalNotification();
            });
        }

        public ICommand Send10SecondsLocalNotificationCommand
        {
            get => new Command(() =>
            {
                Send10SecondsLocalNotification();
            });
        }

        public ICommand Send1MinuteLocalNotificationCommand
        {
            get => new Command(() =>
            {
                Send1MinuteLocalNotification();
            });
        }

        public ICommand Send5MinutesLocalNotificationCommand
        {
            get => new Command(() =>
            {
                Send5MinutesLocalNotification();
            });
        }

        public ICommand Send10SecondsUniqueLocalNotificationCommand
        {
            get => new Command(() =>
            {
                Send10SecondsUniqueLocalNotification();
            });
        }

        public ICommand Send10SecondsLongLocalNotificationCommand
        {
            get => new Command(() =>
            {
                Send10SecondsLongLocalNotification();
            });
        }

        public ICommand Send10SecondsCancelableLocalNotificationCommand
        {
            get => new Command(() =>
            {
                Send10SecondsCancelableLocalNotification();
            });
        }

        public ICommand CancelCancelableLocalNotificationCommand
        {
            get => new Command(() =>
            {
                CancelCancelableLocalNotification();
            });
        }

        public ICommand TestPopupCommand
        {
            get => new Command(async () =>
            {
                // The popup checks pass sample strings and default model objects, such as a new
                // Filter or a new CreateDonneurInput, rather than real data.
                await _popupService.ShowPopup("Titre Test", "Message test", "Plus d'infos Test", "Ok test");
            });
        }

        public ICommand TestPopupImageCommand
        {
            get => new Command(async () =>
            {
                await _popupService.ShowPopupWithImage("Test title", "Test text popup", "ic_warning.png", "Text OK", null);
            });
        }


        public ICommand TestPopupDialogCommand
        {
            get => new Command(async () =>
            {
                // The dialog callback is an empty lambda, so the chosen button is discarded.
                await _popupService.ShowDialogPopup("Title", "message dialog popup", "positive text", "negative text", (result) => { }, "Title 2", "Message 2", "More informations", "ic_warning.png");
            });
        }

        public ICommand TestPopupFilterCommand
        {
            get => new Command(async () =>
            {
                await _popupService.ShowFilterPopup(new Filter(), "Text button apply", (result) => { });
            });
        }

        public ICommand TestPopupAccessErrorCommand
        {
            get => new Command(async () =>
            {
                await _popupService.ShowRequestAccessErrorPopup(new CreateDonneurInput(), "Text OK");
            });
        }

        public ICommand TestPopupFormErrorCommand
        {
            get => new Command(async () =>
            {
                await _popupService.ShowPopupFormError(true, true);
            });
        }

        public ICommand TestDialogLinkButtonsCommand
        {
            get => new Command(async () =>
            {
                // The DonorRed color is read from the application resources by key and cast to
                // Color, so the key must exist there.
                await _popupService.ShowDialogLinkButtons("Title", (Color)Application.Current.Resources["DonorRed"], "message", new List<LinkButton>
                {
                    new LinkButton("https://blood-donation.example/", "Label")
                }, "Title 2", "Message 2", "More informations");
            });
        }

        public ICommand TakePictureCommand
        {
            get => new Command(async () =>
            {
                // Opens TakePictureRulesViewModel through the navigation service without passing a
                // parameter.
                await NavigationService.NavigateToAsync<TakePictureRulesViewModel>();

            });
        }

        public ICommand TestFormCommand
        {
            get => new Command(async () =>
            {
                await NavigationService.NavigateToAsync<PledgeViewModel>();

            });
        }

        #endregion

        #region ViewModelBase methods

        public override Task InitializeAfterNavigationAsync()
        {
            return Task.CompletedTask;
        }

        public override Task InitializeBeforeNavigationAsync()
        {
            return Task.CompletedTask;
        }

        #endregion

        #region private methods

        private async Task ShareNotifContentAndToken()
        {
            // The token is awaited first. The last notification content is then appended directly
            // after it, and both are shared as one string.
            var stringToShare = "Registration Token : " + await _firebaseNotificationService.GetRegistrationToken();
            stringToShare += _firebaseNotificationService.GetLastNotificationContent();

            await _shareService.ShareString(stringToShare);
        }

        private void SendEligibilityLocalNotification()
        {
            // Shows a predefined notification taken from a static member of LocalNotification
            // instead of building a new one.
            _localNotificationService.Show(LocalNotification.UtilisateurEligibleSangLocalNotification);
        }

        private void SendInstanLocalNotification()
        {
            // The id is the current tick count cast to int, which keeps only the low 32 bits and
            // may be negative. Repeated taps therefore get different ids. No ShowDate is set, so
            // the notification is shown immediately, carrying its DeepLink.
            var localNotification = new LocalNotification("Test", "Notification locale instantanée.", (int)DateTime.Now.Ticks);
            localNotification.DeepLink = "quasarel://mes-rdv";
            _localNotificationService.Show(localNotification);
        }

        private void Send10SecondsLocalNotification()
        {
            var localNotification = new LocalNotification("Test", "Notification locale 10 secondes.", (int)DateTime.Now.Ticks);
            localNotification.DeepLink = "quasarel://mes-rdv";
            // Setting ShowDate ten seconds ahead schedules the notification instead of showing it
            // at once.
            localNotification.ShowDate = DateTime.Now.AddSeconds(10);
            _localNotificationService.Show(localNotification);
        }

        private void Send1MinuteLocalNotification()
        {
            var localNotification = new LocalNotification("Test", "Notification locale  1 min.", (int)DateTime.Now.Ticks);
            localNotification.ShowDate = DateTime.Now.AddMinutes(1);
            _localNotificationService.Show(localNotification);
        }

        private void Send5MinutesLocalNotification()
        {
            var localNotification = new LocalNotification("Test", "Notification locale  5 min.", (int)DateTime.Now.Ticks);
            localNotification.ShowDate = DateTime.Now.AddMinutes(5);
            _localNotificationService.Show(localNotification);
        }

        private void Send10SecondsUniqueLocalNotification()
        {
            // A fixed id. Cancelling it before showing means a second tap within ten seconds
            // replaces the pending notification instead of adding another.
            int id = 1000000;
            var localNotification = new LocalNotification("Test", "Notification locale unique 10 secondes.", id);
            localNotification.ShowDate = DateTime.Now.AddSeconds(10);
            _localNotificationService.Cancel(localNotification.Id);
            _localNotificationService.Show(localNotification);
        }

        private void Send10SecondsLongLocalNotification()
        {
            // Uses the same ten-second schedule as the plain case; only the length of the title
            // and body differ.
            var localNotification = new LocalNotification("Notification locale 10 secondes avec long texte.", "Ceci est une notification locale envoyée 10 secondes après le clic sur le bouton dans le menu développeur. Elle comporte un long texte premettant le test de dépliement des notifications.", (int)DateTime.Now.Ticks);
            localNotification.ShowDate = DateTime.Now.AddSeconds(10);
            _localNotificationService.Show(localNotification);
        }

        private void Send10SecondsCancelableLocalNotification()
        {
            // This id must match the one in CancelCancelableLocalNotification, since the shared
            // number is the only link between scheduling and cancelling this notification.
            int id = 1000001;
            var localNotification = new LocalNotification("Test", "Notification locale annulable 10 secondes.", id);
            localNotification.ShowDate = DateTime.Now.AddSeconds(10);
            _localNotificationService.Show(localNotification);
        }

        private void CancelCancelableLocalNotification()
        {
            // Cancels by the same id 1000001 used when scheduling, so only that notification is
            // targeted.
            int id = 1000001;
            _localNotificationService.Cancel(id);
        }

        #endregion
    }
}
