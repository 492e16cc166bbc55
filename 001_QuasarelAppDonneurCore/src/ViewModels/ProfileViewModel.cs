/*
 * Backs the signed-in donor's profile screen. It takes the donor record from the profile service
 * and exposes formatted donor-card fields, plus commands for logout, account closure, menu
 * navigation, the photo and PDF export. InitializeAfterNavigationAsync assigns UserProfile, whose
 * setter re-announces every derived card property, and on the first initialization in the process
 * it also schedules birthday and eligibility reminders. ViewAppearing loads the cached card photo.
 * The PDF export reuses the same card properties and photo to fill an embedded HTML template.
 * IsBusy is raised around each long-running step.
 */
namespace Quasarel.AppDonneur.Core.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using static Quasarel.AppDonneur.Core.Configuration.Config;
    using Quasarel.AppDonneur.Core.Models;
    using Quasarel.AppDonneur.Core.Models.Parameters;
    using Quasarel.AppDonneur.Core.Resources;
    using Quasarel.AppDonneur.Core.Services.Contracts;
    using Quasarel.AppDonneur.Core.Services.Core;
    using Quasarel.AppDonneur.Core.ViewModels.Core;
    using Dorbetor.Prileno.Framework.Xamarin.Core.Enums;
    using Dorbetor.Prileno.Framework.Xamarin.Models;
    using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
    using Xamarin.Essentials;
    using Xamarin.Forms;

    public class ProfileViewModel : QuasarelViewModelBase<ProfileViewModelParameter>
    {
        /// <summary>
        /// Static, so it is shared by every instance: reminders are scheduled only on the first
        /// InitializeAfterNavigationAsync after the process starts, not on each later visit to this
        /// screen.
        /// </summary>
        private static bool _hasSentNotif;

        private readonly IProfileService _profileService;

        private readonly IUserAuthentificationService _userAuthentificationService;

        private readonly IMonRDVService _monRDVService;

        private readonly IPdfConverterService _pdfConverterService;

        private readonly IPopupService _popupService;
        
        private readonly IAuthentificationService _authentificationService;

        private readonly ILocalNotificationService _localNotificationService;

        private readonly IEmbeddedResourcesService _embeddedResourcesService;

        private readonly ICacheService _cacheService;

        /// <summary>
        /// Command fields are filled lazily by their properties through ??=, so each binding read
        /// returns the same instance.
        /// </summary>
        private ICommand _logout;

        private ICommand _disableAccount;

        private ICommand _navigateToFavoritePlace;

        private ICommand _navigateToContactMe;

        private ICommand _navigateToProfileInformations;

        private ICommand _navigateToModifyPassword;

        /// <summary>
        /// Backing field for UserProfile; several derived properties read it directly instead of
        /// going through the property.
        /// </summary>
        private Donneur _userProfile;

        /// <summary>
        /// Backing field for CardDonnorImageSource; it stays null until ViewAppearing finds a
        /// cached photo, and its null state drives AddPhotoImageSource.
        /// </summary>
        private ImageSource _cartDonnorImageSource;

        /// <summary>
        /// Only stores the injected services; nothing is loaded here, so UserProfile stays null
        /// until InitializeAfterNavigationAsync runs.
        /// </summary>
        public ProfileViewModel(INavigationService navigationService, IProfileService profileService, IAuthentificationService authentificationService, IUserAuthentificationService userAuthentificationService, IPopupService popupService, ILogProvider logService, ILocalNotificationService localNotificationService, IPdfConverterService pdfConverterService, IEmbeddedResourcesService embeddedResourcesService, ICacheService cacheService, IMonRDVService monRDVService)
          : base(logService, navigationService)
        {
            _profileService = profileService;

            _popupService = popupService;

            _authentificationService = authentificationService;

            _localNotificationService = localNotificationService;

            _userAuthentificationService = userAuthentificationService;

            _monRDVService = monRDVService;

            _pdfConverterService = pdfConverterService;

            _embeddedResourcesService = embeddedResourcesService;

            _cacheService = cacheService;
        }

        public override string AnalyticsViewName => "Mon profil";

        public override bool IsProfileVisible => false;

        public override bool IsProfileActiveVisible => true;

        /// <summary>
        /// A new Command is built on each read; OnBackKeyPressed executes it with a null parameter.
        /// </summary>
        public override Command BackKeyPressedCommand => new Command(async obj => await NavigationService.GoBackAsync(obj));

        public Donneur UserProfile
        {
            get
            {
                return _userProfile;
            }

            set
            {
                // SetProperty returns true only when the value changed. The computed properties
                // below have no setters of their own, so each is re-announced here. A new property
                // derived from the profile must be added to this list, or the view keeps showing
                // its old value.
                if (SetProperty(ref _userProfile, value))
                {
                    NotifyPropertyChanged(nameof(CanDoDonation));
                    NotifyPropertyChanged(nameof(ContreIndique));
                    NotifyPropertyChanged(nameof(CardDonorAdress1));
                    NotifyPropertyChanged(nameof(CardDonorAdress2));
                    NotifyPropertyChanged(nameof(CardDonorBloodGroup));
                    NotifyPropertyChanged(nameof(CardDonorDateOfBirth));
                    NotifyPropertyChanged(nameof(CardDonorEmittedOn));
                    NotifyPropertyChanged(nameof(CardDonorName));
                    NotifyPropertyChanged(nameof(CardDonorNumberOfDonations));
                    NotifyPropertyChanged(nameof(IsCardDonorVisible));
                }
            }
        }

        /// <summary>
        /// Both flags fall back to false while no profile is loaded.
        /// </summary>
        public bool CanDoDonation => this._userProfile?.CanDoDonation ?? false;

        public bool ContreIndique => this._userProfile?.ContreIndique ?? false;

        /// <summary>
        /// The lifted comparison yields false for a null profile, so the card is hidden. With
        /// NbDonTotal 1 it is hidden; with 2 it shows.
        /// </summary>
        public bool IsCardDonorVisible => _userProfile?.NbDonTotal >= 2;

        public override string Title => string.Empty;

        public string CardDonorName => UserProfile?.TitleAndFullName;

        /// <summary>
        /// With no profile, both format arguments are null, and string.Format renders them as empty
        /// text inside the label.
        /// </summary>
        public string CardDonorDateOfBirth => string.Format(Labels.DonorCardDateOfBirth, UserProfile?.BirthdayDate, UserProfile?.LieuNaissance);

        public string CardDonorAdress1 => UserProfile?.Rue?.ToLower();

        /// <summary>
        /// Without a city, only the postal code is returned. Otherwise only the city's first
        /// character is upper-cased and the rest lower-cased. For example, CP "12345" with Ville
        /// "ABC DEF" gives "12345 Abc def".
        /// </summary>
        public string CardDonorAdress2 => string.IsNullOrEmpty(UserProfile?.Ville) ? UserProfile?.CP : $"{UserProfile?.CP} {UserProfile?.Ville?.First().ToString().ToUpper()}{UserProfile?.Ville?.Substring(1)?.ToLower()}";

        public string CardDonorBloodGroup => UserProfile?.GroupeSanguinRhesusLabel;

        /// <summary>
        /// DateTime.Now is read on every access, so the emission date is the moment the card is
        /// shown or exported, not a stored value.
        /// </summary>
        public string CardDonorEmittedOn => string.Format(Labels.DonorCardEmittedOn, DateTime.Now);

        /// <summary>
        /// A null profile or count gives 0, so the text reads "0" rather than being empty.
        /// </summary>
        public string CardDonorNumberOfDonations => (UserProfile?.NbDonTotal).GetValueOrDefault().ToString();

        public ImageSource CardDonnorImageSource
        {
            get
            {
                return _cartDonnorImageSource;
            }
            set
            {
                // AddPhotoImageSource depends on this value, so it is re-announced whenever the
                // image changes.
                if (SetProperty(ref _cartDonnorImageSource, value))
                {
                    NotifyPropertyChanged(nameof(AddPhotoImageSource));
                }
            }
        }

        /// <summary>
        /// Shows the add icon until a photo exists, then the edit icon.
        /// </summary>
        public string AddPhotoImageSource => CardDonnorImageSource == null ? "ic_add.png" : "ic_edit.png";

        public ICommand LogoutCommand
        {
            get
            {
                // The analytics event is logged only after UserLogout completes. It is not logged
                // if that call throws.
                return _logout ??= new Command(
                async () =>
                {
                    await this.UserLogout();
                    this.AnalyticsService.LogEvent("Clic déconnexion", null);
                });
            }
        }

        public ICommand DisableAccountCommand
        {
            get
            {
                // Only opens the confirmation dialog; the account is closed later, from
                // CallBackPopUp.
                return _disableAccount ??= new Command(async () =>
                {
                    await this.DisableAccount();
                });
            }
        }

        public ICommand NavigateToFavoritePlace
        {
            get
            {
                // Each menu command navigates first and then logs the same analytics event name,
                // with a fixed "Action" label for the target screen.
                return _navigateToFavoritePlace ??= new Command(async () =>
                {
                    await this.NavigationService.NavigateToInsideParentAsync<FavoritePlaceViewModel>();
                    this.AnalyticsService.LogEvent("Menu compte authentifié", new Dictionary<string, string> { { "Action", "Mes lieux favoris" } });
                });
            }
        }

        public ICommand NavigateToContactMe
        {
            get
            {
                return _navigateToContactMe ??= new Command(async () =>
                {
                    await this.NavigationService.NavigateToInsideParentAsync<ContactMeViewModel>();
                    this.AnalyticsService.LogEvent("Menu compte authentifié", new Dictionary<string, string> { { "Action", "Me contacter" } });
                });
            }
        }

        public ICommand NavigateToProfileInformations
        {
            get
            {
                return _navigateToProfileInformations ??= new Command(async () =>
                {
                    await this.NavigationService.NavigateToInsideParentAsync<PersonalInformationViewModel>();
                    this.AnalyticsService.LogEvent("Menu compte authentifié", new Dictionary<string, string> { { "Action", "Mes données personelles" } });
                });
            }
        }

        public ICommand NavigateToModifyPassword
        {
            get
            {
                return _navigateToModifyPassword ??= new Command(async () =>
                {
                    await this.NavigationService.NavigateToInsideParentAsync<ModifyPasswordViewModel>();
                    this.AnalyticsService.LogEvent("Menu compte authentifié", new Dictionary<string, string> { { "Action", "Mot de passe" }, });
                });
            }
        }

        /// <summary>
        /// Unlike the cached commands above, a new Command is built on each read. The card HTML is
        /// converted to a file under the base name "carteDonneur", then handed to the OS. Any
        /// failure in either step is logged and shown as a generic error popup, and finally always
        /// clears IsBusy.
        /// </summary>
        public ICommand ExportDonnorCardPdfCommand => new Command(async () =>
        {
            this.IsBusy = true;
            try
            {
                var filePath = await this._pdfConverterService.ConvertAsync(await this.GetDonnorCardHtml(), "carteDonneur");
                // Launcher.OpenAsync with an OpenFileRequest asks the platform to open the
                // generated file in an external viewer.
                await Launcher.OpenAsync(new OpenFileRequest
                {
                    File = new ReadOnlyFile(filePath)
                });
            }
            catch (Exception ex)
            {
                this.Logger.Log(LogLevel.Error, null, ex);

                await this._popupService.ShowPopup(Labels.Error, Labels.ErrorMessage, null, "OK", TextAlignment.Center);
            }
            finally
            {
                this.IsBusy = false;
            }
        });

        /// <summary>
        /// A new Command is built on each read; it pushes the picture-rules screen with
        /// NavigateToAsync rather than NavigateToInsideParentAsync.
        /// </summary>
        public ICommand AddPhotoCommand => new Command(async () =>
        {
            await this.NavigationService.NavigateToAsync<TakePictureRulesViewModel>();
        });

        public Command<object> PopUpInfoCommand => new Command<object>(async (obj) =>
        {
            await this.PopUpInfo();
        });

        /// <summary>
        /// The notification helpers read members of the profile directly, so the profile service is
        /// expected to hold a loaded profile by the time this runs.
        /// </summary>
        public override async Task InitializeAfterNavigationAsync()
        {
            if (this.Parameter?.ClearBackStack == true)
            {
                // Comparing to true treats a null Parameter, or a null flag, as false, so the back
                // stack is kept by default.
                await this.NavigationService.RemoveBackStackExceptRootAsync();
            }

            this.UserProfile = this._profileService.Profile;

            if (!_hasSentNotif)
            {
                // The flag is set before scheduling, so a later visit never schedules again, even
                // if scheduling logged an error.
                _hasSentNotif = true;
                this.SetAnniversaireNotif(this.UserProfile);
                this.SetEligibiliteNotif(this.UserProfile);
            }
        }

        /// <summary>
        /// Returns true in every case, after running BackKeyPressedCommand.
        /// </summary>
        public override bool OnBackKeyPressed(BackKeyPressedSource source, object parameter = null)
        {
            this.BackKeyPressedCommand.Execute(null);
            return true;
        }

        /// <summary>
        /// The method is async void because it overrides a void lifecycle method. The photo is
        /// applied after the caller has already returned.
        /// </summary>
        public override async void ViewAppearing()
        {
            base.ViewAppearing();

            // When no photo is cached, the current image source is left as it is, so
            // AddPhotoImageSource keeps its icon.
            var cardDonnorPhotoData = await this.GetDonnorPhotoBytes();
            if (cardDonnorPhotoData != null)
            {
                MemoryStream ms = new MemoryStream(cardDonnorPhotoData);
                // ImageSource.FromStream takes a factory; this one returns the stream built from
                // the cached bytes.
                this.CardDonnorImageSource = ImageSource.FromStream(() => ms);
            }
        }

        /// <summary>
        /// The logout date is recorded first in both modes. In each branch, the back stack is
        /// removed after the new page is shown, so Back cannot return to this screen. There is no
        /// try block here: exceptions propagate to the caller.
        /// </summary>
        private async Task UserLogout()
        {
            this.IsBusy = true;

            await this._profileService.SetLogoutDate();
            
            // The config flag picks the flow. The classic flow unloads the profile and resets to
            // the home top level. The other flow signs out through the user authentication service
            // and opens the email authentication screen.
            if (AppConfig.IsClassicUserAuth)
            {
                this._authentificationService.LogoutAsUserAsync();
                await this._profileService.ClassicAuthUnloadProfile();

                await this.NavigationService.NavigateToTopLevelAsync<HomeViewModel>();
                await this.NavigationService.RemoveBackStackAsync();
            }
            else
            {
                await this._userAuthentificationService.Logout();
                await this.NavigationService.NavigateToInsideParentAsync<AuthenticationEmailViewModel>();
                await this.NavigationService.RemoveBackStackAsync();
            }
            
            this.IsBusy = false;
        }

        /// <summary>
        /// Shows a Yes/Cancel dialog with a warning icon. The user's choice is delivered to
        /// CallBackPopUp as a bool.
        /// </summary>
        private async Task DisableAccount()
        {
            await this._popupService.ShowDialogPopup(
                Labels.ProfileDeactivationPopupTitle,
                Labels.ProfileDeactivationPopupText,
                Labels.Yes,
                Labels.Cancel,
                this.CallBackPopUp,
                null,
                null,
                null,
                "ic_warning.png");
        }
        
        private async Task PopUpInfo()
        {
            // The two text resources are joined with a blank line between them.
            await this._popupService.ShowPopup(Resources.Labels.ProfilePicturePopupTitle, Resources.Labels.ProfilePicturePopupText1 + "\n\n" + Resources.Labels.ProfilePicturePopupText2, null, "OK", TextAlignment.Start);
        }

        /// <summary>
        /// The method is async void because it is passed as a dialog callback. Cancel does nothing.
        /// On confirm, the account is closed using the donor's GuidDonneur, and only then does
        /// logout run. A failure in either step is logged and shown as an error popup. IsBusy is
        /// cleared after the try/catch in both outcomes.
        /// </summary>
        private async void CallBackPopUp(bool confirmDisableAccount)
        {
            if (confirmDisableAccount)
            {
                this.IsBusy = true;

                try
                {
                    await this._profileService.CloturerCompte(new CloseAccount()
                    {
                        GuidDonneur = this.UserProfile.GuidDonneur
                    });

                    await this.UserLogout();
                }
                catch (Exception ex)
                {
                    this.Logger.Log(LogLevel.Error, null, ex);
                    
                    await this._popupService.ShowPopup(Labels.Error, Labels.ErrorMessage, null, "OK", TextAlignment.Center);
                }

                this.IsBusy = false;
            }
        }

        /// <summary>
        /// Runs at most until the profile reports that its donation history is loaded; after that
        /// it does nothing. The list returned by the fetch is not used. The view is refreshed by
        /// re-reading Profile from the service and assigning it to UserProfile.
        /// </summary>
        public async Task SetDonorDonation()
        {
            if (!this._profileService.Profile.IsDonnationHistoryLoaded)
            {
                try
                {
                    this.IsBusy = true;

                    var donations = await this._profileService.GetDonorDonation();

                    this.UserProfile = this._profileService.Profile;

                }
                catch (Exception ex)
                {
                    this.Logger.Log(LogLevel.Error, null, ex);

                    await this._popupService.ShowPopup(Resources.Labels.Error, Resources.Labels.ErrorMessage, null, "OK", TextAlignment.Center);
                }

                this.IsBusy = false;
            }
        }

        /// <summary>
        /// Orders donations newest first and materializes the result into a list.
        /// </summary>
        private IEnumerable<Donation> SortDonation(IEnumerable<Donation> donations)
        {
            return donations.OrderByDescending(tmp => tmp.Date).ToList();
        }

        /// <summary>
        /// Nothing needs preparing before navigation, so a completed task is returned.
        /// </summary>
        public override Task InitializeBeforeNavigationAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Schedules the next birthday reminder. The birth date is moved into the current year, and
        /// if that day is already before today, next year is used. For example, a birthday two
        /// months ago gives next year's date, while a birthday today stays today. AddYears maps a
        /// 29 February birth date to 28 February in non-leap years.
        /// </summary>
        private void SetAnniversaireNotif(Donneur donneur)
        {
            if (donneur.BirthdayDate.HasValue)
            {
                DateTime birthday = donneur.BirthdayDate.Value;
                DateTime dateBirthday = birthday.AddYears(DateTime.Today.Year - birthday.Year);
                if (dateBirthday < DateTime.Today)
                {
                    dateBirthday = dateBirthday.AddYears(1);
                }

                // Adds ten hours to the time part of the date, so a date-only value fires at
                // 10:00.
                dateBirthday = dateBirthday.AddHours(10);

                LocalNotification localNotification = LocalNotification.AnniversaireUtilisateurLocalNotification;
                localNotification.ShowDate = dateBirthday;

                try
                {
                    // Any notification with the same Id is cancelled before the new one is shown.
                    // Errors from either call are only logged.
                    this._localNotificationService.Cancel(localNotification.Id);
                    this._localNotificationService.Show(localNotification);
                }
                catch (Exception er)
                {
                    this.Logger.Log(LogLevel.Error, null, er);
                }
            }
        }

        private void SetEligibiliteNotif(Donneur donneur)
        {
            // && binds tighter than ||, so the check skips scheduling when the appointment history
            // has any entry, or when any of the three eligibility dates is missing.
            if (this._monRDVService.HistoryOfAppointment != null && this._monRDVService.HistoryOfAppointment.Any() || !donneur.DateEligPlaquette.HasValue || !donneur.DateEligPlasma.HasValue || !donneur.DateEligSang.HasValue)
            {
                return;
            }

            // Holds the current time; each comparison below against this variable means "earlier
            // than now".
            DateTime tomorrow = DateTime.Now;
            // Clears the listed notification ids before the new set is scheduled.
            this._localNotificationService.Cancel(2, 3, 4, 5, 6, 7, 8);

            LocalNotification[] notifications;
            // Branches are tested in order, and the first match wins. A single combined
            // notification, dated at DateEligPlaquette, is used when all three dates are equal or
            // when all three are earlier than now.
            if (donneur.DateEligPlaquette == donneur.DateEligPlasma && (donneur.DateEligPlaquette == donneur.DateEligSang) || (donneur.DateEligPlaquette < tomorrow && donneur.DateEligPlasma < tomorrow && donneur.DateEligSang < tomorrow))
            {
                var sangPlaquettesPlasmaNotification = LocalNotification.UtilisateurEligibleSangPlaquettesPlasmaLocalNotification;
                sangPlaquettesPlasmaNotification.ShowDate = donneur.DateEligPlaquette.GetValueOrDefault();
                notifications = new[]
                {
                    sangPlaquettesPlasmaNotification,
                };
            }
            else if (donneur.DateEligPlaquette < tomorrow && donneur.DateEligPlasma < tomorrow && donneur.DateEligSang >= tomorrow || (donneur.DateEligPlaquette == donneur.DateEligPlasma))
            {
                // Reached when DateEligPlaquette and DateEligPlasma are both before now but
                // DateEligSang is not, or when those two dates are equal (with DateEligSang
                // different, since equality of all three was taken above). Example: Plaquette and
                // Plasma on day X, Sang on day Y, gives a combined notice at X and a separate one
                // at Y.
                var plasmaPlaquettesNotification = LocalNotification.UtilisateurEligiblePlasmaPlaquettesLocalNotification;
                var sangNotification = LocalNotification.UtilisateurEligibleSangLocalNotification;
                plasmaPlaquettesNotification.ShowDate = donneur.DateEligPlaquette.GetValueOrDefault();
                sangNotification.ShowDate = donneur.DateEligSang.GetValueOrDefault();
                notifications = new[]
                {
                    plasmaPlaquettesNotification,
                    sangNotification,
                };
            }
            else if (donneur.DateEligPlaquette < tomorrow && donneur.DateEligSang < tomorrow && donneur.DateEligPlasma >= tomorrow || (donneur.DateEligPlaquette == donneur.DateEligSang))
            {
                // The same pattern with DateEligPlaquette and DateEligSang paired. The combined
                // notice uses DateEligSang, and DateEligPlasma gets its own notice.
                var sangPlaquettesNotification = LocalNotification.UtilisateurEligibleSangPlaquettesLocalNotification;
                var plasmaNotification = LocalNotification.UtilisateurEligiblePlasmaLocalNotification;
                sangPlaquettesNotification.ShowDate = donneur.DateEligSang.GetValueOrDefault();
                plasmaNotification.ShowDate = donneur.DateEligPlasma.GetValueOrDefault();
                notifications = new[]
                {
                    sangPlaquettesNotification,
                    plasmaNotification,
                };
            }
            else if (donneur.DateEligPlasma < tomorrow && donneur.DateEligSang < tomorrow && donneur.DateEligPlaquette >= tomorrow || (donneur.DateEligPlasma == donneur.DateEligSang))
            {
                // Pairs DateEligPlasma with DateEligSang. The combined notice uses DateEligSang,
                // and DateEligPlaquette gets its own notice.
                var sangPlasmaNotification = LocalNotification.UtilisateurEligibleSangPlasmaLocalNotification;
                var plaquettesNotification = LocalNotification.UtilisateurEligiblePlaquettesLocalNotification;
                sangPlasmaNotification.ShowDate = donneur.DateEligSang.GetValueOrDefault();
                plaquettesNotification.ShowDate = donneur.DateEligPlaquette.GetValueOrDefault();
                notifications = new[]
                {
                    sangPlasmaNotification,
                    plaquettesNotification,
                };
            }
            else
            {
                // No pair matched, so three separate notifications are built, each dated at its
                // own eligibility date.
                var sangNotification = LocalNotification.UtilisateurEligibleSangLocalNotification;
                var plasmaNotification = LocalNotification.UtilisateurEligiblePlasmaLocalNotification;
                var plaquettesNotification = LocalNotification.UtilisateurEligiblePlaquettesLocalNotification;
                sangNotification.ShowDate = donneur.DateEligSang.GetValueOrDefault();
                plasmaNotification.ShowDate = donneur.DateEligPlasma.GetValueOrDefault();
                plaquettesNotification.ShowDate = donneur.DateEligPlaquette.GetValueOrDefault();
                notifications = new[]
                {
                    sangNotification,
                    plasmaNotification,
                    plaquettesNotification,
                };
            }

            try
            {
                // All notifications of the chosen branch are shown in one call; a failure is only
                // logged.
                this._localNotificationService.Show(notifications);
            }
            catch (Exception er)
            {
                this.Logger.Log(LogLevel.Error, null, er);
            }
        }

        /// <summary>
        /// Callers treat a null result as "no photo cached".
        /// </summary>
        private async Task<byte[]> GetDonnorPhotoBytes()
        {
            // The key includes the donor's IdentifiantMDD, so photos of different accounts used on
            // the same device stay apart.
            var key = "CardDonnorPhoto_" + this._profileService.Profile.IdentifiantMDD;
            var cardDonnorPhotoData = await this._cacheService.GetSafeAsync<byte[]>(key, CacheMode.Device, false);
            
            return cardDonnorPhotoData;
        }

        /// <summary>
        /// Fills the embedded donor-card HTML template with the same values the on-screen card
        /// shows, for the PDF export.
        /// </summary>
        private async Task<string> GetDonnorCardHtml()
        {
            var fileUrl = "Quasarel.AppDonneur.Core.Assets.DonnorCard.donnor_card.html";
            var html = this._embeddedResourcesService.GetFileContent(fileUrl);

            var assetsRoot = string.Empty;
            // Android gets the android_asset URL root. iOS, UWP and any unlisted platform keep an
            // empty root, so asset paths in the template stay relative.
            switch (Device.RuntimePlatform)
            {
                case "Android":
                    assetsRoot = "file:///android_asset/";
                    break;
                case "iOS":
                    assetsRoot = string.Empty;
                    break;
                case "UWP":
                    assetsRoot = string.Empty;
                    break;
            }

            var cardDonnorPhotoData = await this.GetDonnorPhotoBytes();
            var base64Photo = string.Empty;
            // A cached photo is embedded as Base64; otherwise a fixed embedded image string is
            // inserted.
            if (cardDonnorPhotoData != null)
            {
                base64Photo = Convert.ToBase64String(cardDonnorPhotoData);
            }
            else
            {
                base64Photo = "iVBORw0KGgoAAAANSUhEUgAAALYAAADyCAMAAADX589MAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAABFUExURf///+fn5+Tk5OLi4uHh4ePj4+Xl5d7e3tvb29nZ2dfX19bW1tjY2Nzc3N/f3+bm5uDg4N3d3dra2tXV1dTU1NPT09LS0opZQaAAAAAJcEhZcwAADsEAAA7BAbiRa+0AAAkHSURBVHhe7Z2JcuM4DERHlyUeOinv/3/qdtOMk8kksiUTlFylt7VVk8QWOwgIArz85+Tk5OTk5OTk5OTk5OTk5OTk5OTk5OTk5OTk5OTk5OTk5EScLM+LEv8VRVmW1SUL3z40eVk3Sps7VrVddQk/PCZ9OYzNBNHuE6Pt1Lb1UPXhRUejGicNmUB/A7+GsVNdhRceibxrrHHzDAMHsXegmt+3TZeHFx+Fqrbw5yDzR7y/qPpIwrNyMrSntr8B3Wa+zk43RXjP/hStdRStF2XT4MbB4AcJK9XkrtcZLhIk/gosDu/X7SEcpWh9vFuydYAWN7MzR3AUuPUThr5Dg7tp91AI1bR0EPUYhsNZNzv7SQFbP+Mfd+gneEe7a7+8wK8RrYOk56C9na13TLCyTlH1WtkQrlUXnrEDA1xkpWgPde/XLfPGj+dBywroJ3rcyb37WiOx2wJlG1WH5ySmbLbLxkC/k5v0LXO+IGQdvlcavYu5S7WtP3q87j0G+Uttt/VHD93E2DF9oeaDXxCxBZpbleFhyehbZEWvyUY4acPTklGoF1wk4K5T6pSq06syqB9BKph4iM8R/SLINk3a2N2pCLLZKYfwwCRcfId8WTZ6ZZsyga0mNPmiaKJN0k45qDiyjbEJQ3c/vjJCfgGy63Qj5eZE+zvoIG26WMJJhkiy7ZTMSy7wkUiydcJqoWgYu+LI1rpJVZwhjryURX0C1SZZkYNMO55slywEjpurse942YnG9wvCX0QnSZUFFn4qKjT8Gl52onn6MrLsNkklvH1W5ycgO810YD6ahbWltdAEbYq0pGiiykb3VimS1zK+7BTOPUyxZdsUslFGRoojBLLTDDgjw1Zo9HUQAZ1OIPvSQnVM2bB3gty1muKk2gHKdgkiYGlfn476C+3mBMuUErIn+VAyRJj8+wvtXIIJ407P0a2dICupTXTZzorL7qMmUoSyxVdDLiKyxSNgFTWRIhhurPiGHu4fiSxbQ7b0pEOnJGSLr1DWArK1noSTKU4RR5ps+ICypSMgVz+iRm0v2+gxPF+IvPHGiUkS2RPaiC/bNbIrT5XivrLQYBwo20yy402BHhm/S0K27IQaZYtYW162gG8b4fpmYCsCXVJ4hqejagHZwjM8tZRs0dE9G6Vki1aTSEniagaUbWSTEqYkobVoeNmqkxwmKynZstVk2SAlCc1FRDvZHQMlM6nQVkS0M6I7BsI289i4WXbTVGdnCd1mdlZwsjgbLU+GRYeHSSRl15AdmooJrC1Z33AXsYRsmFtSdo66XcTaeKrghsAKYVvEt/FUwWnAksd8hWQL7j0aUACzuokNZEsej+vQgJRswfqmRgOhpbjwlJnY6I4igapDIhERDu9ye4965n8ysvVVUHYr4tme2Yhl3HkjEv6ImY3YQkih/F0HoaWoQLbYUvDgZYeG4oI/o1TGnXVWykcQSrQVSqby1kaetfwEwq1QMoVCUlK2UTLDe+dnW8VwWmacHFFgC+p2TqRP9ozacrIRAkXKyXwSC38eJzNODijIJH3bmEbAuaMdEfoFyJY4FFJIpX8BOInEhSuDX0gVBNlO/AqHp9pFpkjuMEmLPr4XQtXvF1CZxV7n4zRaAtmxd9ZxPj6B7MhHnpD8CXs2wbhgx5hpYC06rn8Ac7uYxQJqX5EJ4m9wlkdHPK2a1f5iQt56JWB0dho+fOZKRdQB/lLWzcStJOSjIU9oei3h3d9QzRg7LemrYZyQOdDgNPuMf2y3/e0Zt3sC/aN4R2NXiZRll3Kc/Enx0CgN5EWsxxv3w+2MVlNTl4I7Yfqq7OqxpdnZ3Ce3L0Ja9AterX81SzC8mv/DMeqhSHH9aJ+X3dg2jZqUCopCmRm++AXIvr9EwcBNM45d2rs7s/6SV0VRDje69tE9A/7Haqy72xvKsqjyvk9g5EXy7sG6Nk19rKsuPX4XwRIMyrJbi7ZQtL6b/Y5M9fIq3Ea/ZG7mSQeU7U9/LoFYs/eliz8wcD/6EpCd7pqJp+keZeT0IdFtc1vwF78t+7bs7ott5I9KZJ9/CG/TXs/A6dhF2dR9uD7py7Zl2Wae09/ttkzPWzQeyr7qHa7SW+Jh1Cbz1R0rBPb+8NMjuCXqULGkQPr3WDajSfKr9JbgJRpLjv2Bm4804hTTk9Uwqt39bsv9zuXp7YHcXhl1uuwVOvUg1f5K0svdlqhWrTOgWEhz184D8tEf2H8WriwdYMzJuDqywtp0kwMEb5YHa6wN2VFng7fR+WWGIOg53GxS3dz1GwM3a6zEpL8I9W8yLlauMzVg5m2kDy0vwfpxXXe8QXvvlnr3fv5sE+zFjegJoV+53PYObMU4u4fuyt8KuB1Uluk/QyarX13MxrudaYakBr90CtZ6RbUPKLOZEjpKNoSrRV+D5ja2TRVRchSOL/nHJ/iTIaKk8PALTB1LNcCTEnwQGEVzTS40GgGOmbopJV2cC5Nc2gstxgGO4rQaS6kkvKr9dRnRYSRF35Txce/TUd3jDv0EnoegEtlVengHhuOIXfErNLZ/ulZtxPEnK0aUMPM8C8m+4XcMYPyJlIkX3JPBP6Sk5hs0i1VNW7xq8r4auR9SXPAdOPk82/GVddes6lpBl/4RL9vZqamLbRGxGrgdDelOeGAa2D0B1KsNgyd3GfFw5O3zF5NyU819UxC+YtdGVgwjhnC/FWhHKF+raezyJzpo5u0M77heEfDCE3aBjgKbW9XWxYPxE0Oh4u/JQcv/tjviBXglFkFxaeSvRkXf8KLDm/cFujHKIbYsfJpFRY/e2aF/gAYHdvp5otafBj+Kmf/m5i0/fmpfwbX+I8umo/wTyEu/s+zAUPk/M54lzwKFFxwV9E77t25+nl7y4XA98OCvfpI33qnDjr2jQt2zHu+6K57NwzfDj48K7Q2dH+ua/pTH4UV7GKI/1jWHDR83uxMs3cLdGv4e3PcB4YTrJ32SsynRYBTkmaLBotgP33sDuJUGssN5wrcBQyVPcI34V/jOe2D8hcb+UxDeidtO2emdoghxXrZ6M9mIeu8sm/OR78Rtud5cUWO+Edf/eLlQZv4LX78JlF3/+VM37XsxtXX+P4STCNu/EpCeAAAAAElFTkSuQmCC";
            }

            // Every occurrence of each triple-brace placeholder is replaced. string.Replace treats
            // a null replacement as empty, so a placeholder whose value is null, such as
            // CardDonorName with no profile, is simply removed.
            html = html.Replace("{{{ASSETS_ROOT}}}", assetsRoot);
            html = html.Replace("{{{DONNOR_TITLE_AND_NAME}}}", this.CardDonorName);
            html = html.Replace("{{{DONNOR_BLOODGROUP}}}", this.CardDonorBloodGroup);
            html = html.Replace("{{{DONNOR_ADDRESS_1}}}", this.CardDonorAdress1);
            html = html.Replace("{{{DONNOR_ADDRESS_2}}}", this.CardDonorAdress2);
            html = html.Replace("{{{DONNOR_BIRTH}}}", this.CardDonorDateOfBirth);
            html = html.Replace("{{{CARD_DATE}}}", this.CardDonorEmittedOn);
            html = html.Replace("{{{DONNOR_DONATION_AMOUNT}}}", this.CardDonorNumberOfDonations);
            html = html.Replace("{{{BASE64_IMAGE}}}", base64Photo);

            return html;
        }
    }
}
