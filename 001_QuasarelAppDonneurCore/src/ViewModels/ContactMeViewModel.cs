/*
 * Lets the user choose which contact channels (email, SMS, phone, mail, notification) they accept,
 * backed by the profile held by the profile service. After navigation, LoadData refreshes the
 * stored preferences and copies the five flags from the profile into both a snapshot and the
 * bindable properties. When the page disappears, UpdatePreferences compares the bindable flags
 * with the snapshot. Only if something differs and validation passes does it send the update,
 * write the new values back to the profile and refresh the snapshot. A failed update leaves the
 * snapshot untouched, so the next disappearance tries again.
 */
namespace Quasarel.AppDonneur.Core.ViewModels
{
    using Quasarel.AppDonneur.Core.Models;
    using Quasarel.AppDonneur.Core.Resources;
    using Quasarel.AppDonneur.Core.Services.Contracts;
    using Quasarel.AppDonneur.Core.ViewModels.Core;
    using Dorbetor.Prileno.Framework.Xamarin.Models;
    using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
    using System;
    using System.Threading.Tasks;
    using Xamarin.Forms;

    public class ContactMeViewModel : QuasarelViewModelBase
    {
        #region fields & properties

        private readonly IProfileService _profileService;
        private readonly IPopupService _popupService;

        // variables used to store initial values
        private bool _isPreviousCanalEmail;
        private bool _isPreviousCanalSMS;
        private bool _isPreviousCanalTel;
        private bool _isPreviousCanalCourrier;
        private bool _isPreviousCanalNotification;



        // variables to use in bindings
        private bool _isCanalEmail;
        private bool _isCanalSMS;
        private bool _isCanalTel;
        private bool _isCanalCourrier;
        private bool _isCanalNotification;

        #endregion

        #region constructors

        public ContactMeViewModel(
            INavigationService navigationService,
            IProfileService profileService,
            IPopupService popupService,
            ILogProvider logProvider)
        : base(logProvider, navigationService)
        {
            _profileService = profileService;
            _popupService = popupService;
        }
        #endregion

        #region protected configurations

        public override string AnalyticsViewName => "Paramètres de contact";
        public override bool IsProfileVisible => false;
        public override bool IsProfileActiveVisible => true;

        #endregion

        #region public properties
        /// <summary>
        /// Assigned from the profile service in LoadData, and the five flags are read from it
        /// there.
        /// </summary>
        public Donneur UserProfile { get; set; }
        public override string Title => Labels.ContactMeTitle;

        public bool IsCanalEmail
        {
            get => _isCanalEmail;
            set
            {
                if (SetProperty(ref _isCanalEmail, value, "IsCanalEmail"))
                {
                    NotifyPropertyChanged("OneIsSelected");
                }
            }
        }

        public bool IsCanalSMS
        {
            get => _isCanalSMS;
            set
            {
                if (SetProperty(ref _isCanalSMS, value, "IsCanalSMS"))
                {
                    NotifyPropertyChanged("OneIsSelected");
                }
            }
        }

        public bool IsCanalTel
        {
            get => _isCanalTel;
            set
            {
                if (SetProperty(ref _isCanalTel, value, "IsCanalTel"))
                {
                    NotifyPropertyChanged("OneIsSelected");
                }
            }
        }

        public bool IsCanalCourrier
        {
            get => _isCanalCourrier;
            set
            {
                if (SetProperty(ref _isCanalCourrier, value, "IsCanalCourrier"))
                {
                    NotifyPropertyChanged("OneIsSelected");
                }
            }
        }

        public bool IsCanalNotification
        {
            get => _isCanalNotification;
            set
            {
                if (SetProperty(ref _isCanalNotification, value, "IsCanalNotification"))
                {
                    NotifyPropertyChanged("OneIsSelected");
                }
            }
        }

        /// <summary>
        /// True when at least one of the five channels is chosen: only IsCanalTel true gives true,
        /// all five false gives false.
        /// </summary>
        public bool OneIsSelected
        {
            get => IsCanalEmail || IsCanalSMS || IsCanalTel || IsCanalCourrier || IsCanalNotification;
        }

        #endregion

        #region base methods overrides

        /// <summary>
        /// Saves on leaving the page rather than on each toggle, so several changes made in one
        /// visit go out as a single request.
        /// </summary>
        public async override void ViewDisappearing()
        {
            await ProcessDataLoad(UpdatePreferences);
        }

        public async override Task InitializeAfterNavigationAsync()
        {
            await ProcessDataLoad(LoadData);
        }

        public override Task InitializeBeforeNavigationAsync()
        {
            return Task.CompletedTask;
        }

        #endregion

        #region public functions
        /// <summary>
        /// Example: loaded with email on and SMS off, the user turns SMS on; IsCanalSMS now differs
        /// from its snapshot, so a request is sent. If the user turns it back off before leaving,
        /// every flag matches its snapshot again and nothing is sent.
        /// </summary>
        public async Task UpdatePreferences()
        {
            if (IsCanalEmail != _isPreviousCanalEmail ||
                IsCanalSMS != _isPreviousCanalSMS ||
                IsCanalTel != _isPreviousCanalTel ||
                IsCanalCourrier != _isPreviousCanalCourrier ||
                IsCanalNotification != _isPreviousCanalNotification)
            {
                if (await ValidateProfile())
                {
                    try
                    {
                        // The request carries four channel flags plus Adsb, which is taken from
                        // the preferences loaded in LoadData, or false when none were loaded; the
                        // notification choice is only stored on the local profile below.
                        await _profileService.UpdatePreference(new UpdatePreferenceInput
                        {
                            IsCanalEmail = IsCanalEmail,
                            IsCanalSMS = IsCanalSMS,
                            IsCanalTel = IsCanalTel,
                            IsCanalCourrier = IsCanalCourrier,
                            Adsb = _profileService.Profile.SettingsContactUser?.Adsb ?? false,
                        });

                        _profileService.Profile.IsCanalEmail = IsCanalEmail;
                        _profileService.Profile.IsCanalSMS = IsCanalSMS;
                        _profileService.Profile.IsCanalTel = IsCanalTel;
                        _profileService.Profile.IsCanalCourrier = IsCanalCourrier;
                        _profileService.Profile.IsCanalNotification = IsCanalNotification;

                        // The snapshot is refreshed only after a successful call, so the next
                        // disappearance sends nothing unless the user changes something again.
                        _isPreviousCanalEmail = IsCanalEmail;
                        _isPreviousCanalSMS = IsCanalSMS;
                        _isPreviousCanalTel = IsCanalTel;
                        _isPreviousCanalCourrier = IsCanalCourrier;
                        _isPreviousCanalNotification = IsCanalNotification;
                    }
                    catch (Exception ex)
                    {
                        Logger.Log(LogLevel.Error, ex: ex);

                        await _popupService.ShowPopup(
                            "Erreur",
                            "Nous n'avons pas pu mettre à jour vos informations",
                            textButton: "Ok",
                            messageTextAlignment: TextAlignment.Center);
                    }
                }
            }
        }

        /// <summary>
        /// Runs the phone check, then the email check only if the phone check passed, returning
        /// false at the first failure.
        /// </summary>
        public async Task<bool> ValidateProfile()
        {
            var res = await ValidatePhone();
            if (res)
                res = await ValidateEmail();

            return res;
        }
        #endregion

        #region private functions

        private async Task LoadData()
        {
            // A failed fetch is logged and loading goes on with the profile the service already
            // holds, so the page still shows its cached flags.
            try
            {
                _profileService.Profile.SettingsContactUser = await _profileService.GetPreference();
            }
            catch (Exception ex)
            {
                Logger.Log(LogLevel.Error, ex: ex);
            }

            UserProfile = _profileService.Profile;

            // Snapshot and bindable flags start out equal, so leaving the page without edits sends
            // no update.
            _isPreviousCanalEmail = UserProfile.IsCanalEmail;
            _isPreviousCanalSMS = UserProfile.IsCanalSMS;
            _isPreviousCanalTel = UserProfile.IsCanalTel;
            _isPreviousCanalCourrier = UserProfile.IsCanalCourrier;
            _isPreviousCanalNotification = UserProfile.IsCanalNotification;

            IsCanalEmail = UserProfile.IsCanalEmail;
            IsCanalSMS = UserProfile.IsCanalSMS;
            IsCanalTel = UserProfile.IsCanalTel;
            IsCanalCourrier = UserProfile.IsCanalCourrier;
            IsCanalNotification = UserProfile.IsCanalNotification;
        }

        private async Task<bool> ValidatePhone()
        {
            return true;
        }

        private async Task<bool> ValidateEmail()
        {
            return true;
        }
        #endregion
    }
}
