/*
 * Backs the side menu. Each command property wraps a private step that, for most entries, first
 * records an analytics event and then opens a page inside the menu's parent through the navigation
 * service, or hands a social network address to the device. Header state comes from the profile
 * service: UserProfile, IsProfileHeaderVisible and the logo size are read from its current
 * profile. All three are re-announced together whenever the service raises ProfileChanged.
 * Navigation goes through SideMenuNavigation, and the two analytics helpers build a one-entry
 * dictionary per event.
 */
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Resources;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.ViewModels.Core;
using Dorbetor.Prileno.Framework.Xamarin.Models;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using Dorbetor.Prileno.Framework.Xamarin.ViewModels;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.ViewModels
{
    public class SideMenuViewModel : QuasarelViewModelBase
    {
        /// <summary>
        /// The same instance is handed to the base constructor, and SideMenuNavigation uses this
        /// field for every in-parent navigation.
        /// </summary>
        private readonly INavigationService _navigationService;
        /// <summary>
        /// Supplies UserProfile and is read on every property get, so the header reflects whatever
        /// Profile the service holds at that moment.
        /// </summary>
        private readonly IProfileService _profilService;
        private App myApp;

        #region Ctor

        public SideMenuViewModel(INavigationService navigationService,
                                 IProfileService profileService,
                                 ILogProvider logProvider) : base(logProvider, navigationService)
        {
            _navigationService = navigationService;
            _profilService = profileService;
            myApp = Application.Current as App;
            // Subscribed for the lifetime of this view model; without it the header bindings would
            // keep showing the profile read when they first bound.
            _profilService.ProfileChanged += ProfilService_ProfileChanged;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Empty title: the side menu shows no page title.
        /// </summary>
        public override string Title => string.Empty;

        /// <summary>
        /// Not cached. The view only reads it again when ProfileChanged triggers a notification.
        /// </summary>
        public Donneur UserProfile => _profilService.Profile;

        /// <summary>
        /// False when there is no profile (the null-conditional yields null) or when its first name
        /// is null or empty.
        /// </summary>
        public bool IsProfileHeaderVisible => !string.IsNullOrEmpty(UserProfile?.FirstName);

        /// <summary>
        /// Example: a profile with a first name set makes the header visible and the logo 40; with
        /// no profile or an empty first name the logo falls back to 80.
        /// </summary>
        public double QuasarelLogoSizeRequest => IsProfileHeaderVisible ? 40 : 80;

        #endregion

        #region Public Commands

        /// <summary>
        /// Go to news
        /// </summary>
        public ICommand NavigateToNews => new Command(async () =>
        {
            // Like every command here, a new Command is built on each get of the property, and the
            // async lambda runs as an async void action, so whoever calls Execute does not wait
            // for the navigation to finish.
            await GoToNews();
        });

        /// <summary>
        /// Go to contraindication
        /// </summary>
        public ICommand NavigateToContraindication => new Command(async () =>
        {
            await GoToContraindication();
        });

        /// <summary>
        /// Go to Instructions
        /// </summary>
        public ICommand NavigateToInstructions => new Command(async () =>
        {
            await GoToInstructions();
        });

        /// <summary>
        /// Go to FAQ
        /// </summary>
        public ICommand NavigateToFAQ => new Command(async () =>
        {
            await GoToFAQ();
        });

        /// <summary>
        /// Go to Temoignages
        /// </summary>
        public ICommand NavigateToTestimonials => new Command(async () =>
        {
            await GoToTestimonials();
        });

        /// <summary>
        /// Go to Contact us
        /// </summary>
        public ICommand NavigateToContactUs => new Command(async () =>
        {
            await GoToContactUs();
        });

        /// <summary>
        /// Go to About
        /// </summary>
        public ICommand NavigateToAbout => new Command(async () =>
        {
            await GoToAbout();
        });

        /// <summary>
        /// Go to Chatbot
        /// </summary>
        public ICommand NavigateToChatbot => new Command(async () =>
        {
            await GoToChatBot();
        });

        /// <summary>
        /// Go to personnal Data
        /// </summary>
        public ICommand NavigateToPersonalData => new Command(async () =>
        {
            await GotoToPersonalDataAsync();
        });

        /// <summary>
        /// Go to legal notice
        /// </summary>
        public ICommand NavigateToLegalNotice => new Command(async () =>
        {
            await GoToLegalNotice();
        });

        /// <summary>
        /// Go to terms and conditions
        /// </summary>
        public ICommand NavigateToTermsAndConditions => new Command(async () =>
        {
            await NavigateToTermsAndConditionsAsync();
        });

        /// <summary>
        /// Go to covid19 quiz
        /// </summary>
        public ICommand NavigateToCovid19Quiz => new Command(async () =>
        {
            await NavigateToCovid19QuizAsync();
        });

        /// <summary>
        /// Go to the podcasts list
        /// </summary>
        public ICommand NavigateToPodcastsList => new Command(async () =>
        {
            await NavigateToPodcastsListAsync();
        });

        /// <summary>
        /// Open Facebook link
        /// </summary>
        public ICommand OpenFacebook => new Command(async () =>
        {
            await Facebook();
        });

        /// <summary>
        /// Open Twitter link
        /// </summary>
        public ICommand OpenTwitter => new Command(async () =>
        {
            await Twitter();
        });

        /// <summary>
        /// Open Youtube link
        /// </summary>
        public ICommand OpenYoutube => new Command(async () =>
        {
            await Youtube();
        });

        /// <summary>
        /// Open Linkedin link
        /// </summary>
        public ICommand OpenLinkedin => new Command(async () =>
        {
            await Linkedin();
        });

        /// <summary>
        /// Open Instagram link
        /// </summary>
        public ICommand OpenInstagram => new Command(async () =>
        {
            await Instagram();
        });

        #endregion

        #region Inherited methods

        /// <summary>
        /// No loading work happens before or after navigation; the menu's data comes from the
        /// profile service.
        /// </summary>
        public override Task InitializeAfterNavigationAsync() => Task.CompletedTask;

        public override Task InitializeBeforeNavigationAsync() => Task.CompletedTask;

        #endregion

        #region Private methods

        /// <summary>
        /// Notifies all three header properties, since IsProfileHeaderVisible and
        /// QuasarelLogoSizeRequest are derived from UserProfile and would otherwise stay stale in
        /// the view.
        /// </summary>
        private void ProfilService_ProfileChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(nameof(UserProfile));
            NotifyPropertyChanged(nameof(IsProfileHeaderVisible));
            NotifyPropertyChanged(nameof(QuasarelLogoSizeRequest));
        }

        private async Task GoToNews()
        {
            // Each logged menu entry records its analytics label before navigating, so the event
            // is recorded even if the navigation that follows fails.
            LogAnalyticsMenuEntry("Actualités");   
            await SideMenuNavigation<AtTheMomentViewModel>();
        }

        private async Task GoToContraindication()
        {
            LogAnalyticsMenuEntry("Contre-indication voyages");
            await SideMenuNavigation<ContraindicationViewModel>();
        }

        private async Task GoToInstructions()
        {
            LogAnalyticsMenuEntry("Consignes après le don");
            await SideMenuNavigation<InstructionsAfterDonationViewModel>();
        }

        private async Task GoToTestimonials()
        {
            LogAnalyticsMenuEntry("Témoignages");
            await SideMenuNavigation<TestimonialsViewModel>();
        }

        private async Task GoToFAQ()
        {
            LogAnalyticsMenuEntry("FAQ");
            await SideMenuNavigation<FAQHomeViewModel>();
        }

        private async Task GoToContactUs()
        {
            LogAnalyticsMenuEntry("Contactez-nous");
            await SideMenuNavigation<ContactUsViewModel>();
        }

        /// <summary>
        /// The chatbot, legal notice, terms, COVID-19 quiz, personal data and podcasts entries
        /// navigate without logging a menu analytics event.
        /// </summary>
        private async Task GoToChatBot()
        {
            await SideMenuNavigation<ChatbotViewModel>();
        }

        private async Task GoToAbout()
        {
            LogAnalyticsMenuEntry("A propos");
            await SideMenuNavigation<AboutViewModel>();
        }

        private async Task GoToLegalNotice()
        {
            await SideMenuNavigation<LegalNoticeViewModel>();
        }

        private async Task NavigateToTermsAndConditionsAsync()
        {
            await SideMenuNavigation<TermsAndConditionsViewModel>();
        }

        private async Task NavigateToCovid19QuizAsync()
        {
            await SideMenuNavigation<Covid19QuizViewModel>();
        }

        private async Task GotoToPersonalDataAsync()
        {
            await SideMenuNavigation<PersonalDataCustomizeViewModel>();
        }

        private async Task NavigateToPodcastsListAsync()
        {
           await SideMenuNavigation<PodcastsListViewModel>();
        }

        /// <summary>
        /// All five social commands share one path: log the network name, then pass its address to
        /// OpenUrl.
        /// </summary>
        private Task Facebook()
        {
            LogAnalyticsSocialNetWork("Facebook");
            return OpenUrl("https://www.facebook.com/ExampleOrganisation");
        }

        private Task Twitter()
        {
            LogAnalyticsSocialNetWork("Twitter");
            return OpenUrl("https://twitter.com/example_organisation");
        }

        private Task Youtube()
        {
            LogAnalyticsSocialNetWork("YouTube");
            return OpenUrl("https://www.youtube.com/user/ExampleOrganisation");
        }

        private Task Linkedin()
        {
            LogAnalyticsSocialNetWork("LinkedIn");
            return OpenUrl("https://www.linkedin.com/company/example-organisation");
        }

        private Task Instagram()
        {
            LogAnalyticsSocialNetWork("Instagram");
            return OpenUrl("https://www.instagram.com/example_organisation/");
        }

        /// <summary>
        /// Opening the URI is posted to the main thread and the method returns an already completed
        /// task at once, so callers awaiting it do not wait for the URI to open. A malformed URL or
        /// a failing open is caught inside the posted action and logged at Critical level instead
        /// of reaching the command.
        /// </summary>
        private Task OpenUrl(string url)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    Device.OpenUri(new Uri(url));
                }
                catch (Exception e)
                {
                    Logger.Log(LogLevel.Critical, exception: e);
                }

            });

            // Task.FromResult(0) is a completed Task<int>, returned here as a plain Task.
            return Task.FromResult(0);
        }

        /// <summary>
        /// Generic _navigationService.NavigateToInsideParentAsync 
        /// </summary>
        /// <typeparam name="TViewModel">ViewModel to navigate inside side menu</typeparam>
        /// <returns></returns>
        private async Task SideMenuNavigation<TViewModel>() where TViewModel : ViewModelBase
        {
            // Single point for in-menu navigation; the constraint limits targets to ViewModelBase
            // types, which every menu page used above satisfies.
            await _navigationService.NavigateToInsideParentAsync<TViewModel>();
        }

        private void LogAnalyticsMenuEntry(string menuEntryName)
        {
            // One-entry payload keyed "Action" holding the entry label. Every menu entry shares
            // the same event name, so entries are told apart only by this value.
            var parameters = new Dictionary<string, string>
            {
                { "Action", menuEntryName }
            };

            AnalyticsService.LogEvent("Action menu plus", parameters);
        }

        private void LogAnalyticsSocialNetWork(string socialNetWorkName)
        {
            // Same pattern as the menu events, with the network name under its own key and a
            // separate event name for social network actions.
            var parameters = new Dictionary<string, string>
            {
                { "Réseau", socialNetWorkName }
            };

            AnalyticsService.LogEvent("Action réseaux sociaux", parameters);
        }

        #endregion
    }
}
