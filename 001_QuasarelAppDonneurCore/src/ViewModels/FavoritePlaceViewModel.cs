/*
 * Lists the donor's favourite places and lets the user delete one, book an appointment there or
 * open a pledge page for it. Each time the view appears, LoadFavoritePlaces reads the favourites
 * and the profile. For each place it fetches place details when both codes are set, then asks
 * CollectHaveAppointment whether a collect exists between construction time and one month later.
 * That check stores the chosen collect per place in _collectsForFavoritePlace, which GoToCalendar
 * later reads to fetch the full collect and open the calendar. Deletion goes through a yes/no
 * dialog whose callback acts on _favoritePlaceToDelete, set just before the dialog opens.
 */
using Dorbetor.Prileno.Framework.Xamarin.Models;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Quasarel.AppDonneur.Core.Entities.EzPlateformObject;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Models.Parameters;
using Quasarel.AppDonneur.Core.Resources;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.ViewModels.Core;
using System.Collections.ObjectModel;

namespace Quasarel.AppDonneur.Core.ViewModels
{
    public class FavoritePlaceViewModel : QuasarelViewModelBase
    {
        private readonly IProfileService _profileService;
        private readonly IPopupService _popupService;
        private readonly IMonRDVService _monRDVService;
        private readonly IPlaceService _placeService;
        private readonly ILog _logService;
        private FavoritePlace _favoritePlaceToDelete;
        private Donneur _userProfile;
        /// <summary>
        /// Maps each favourite place that has an upcoming collect to that collect.
        /// CollectHaveAppointment fills it and GoToCalendar reads it.
        /// </summary>
        private Dictionary<FavoritePlace, Collect> _collectsForFavoritePlace = new Dictionary<FavoritePlace, Collect>(3);
        /// <summary>
        /// The collect search window is fixed when the view model is built: from that moment
        /// through one month later.
        /// </summary>
        private DateTime _openDate = DateTime.Now;
        private DateTime _closeDate = DateTime.Now.AddMonths(1);

        public FavoritePlaceViewModel(INavigationService navigationService,
            IProfileService profileService,
            IPopupService popupService,
            IMonRDVService monRDVService,
            ILog logService,
            ILogProvider logProvider,
            IPlaceService placeService)
             : base(logProvider, navigationService)
        {
            _profileService = profileService;
            _popupService = popupService;
            _monRDVService = monRDVService;
            _placeService = placeService;
            _logService = logService;
        }

        public override string AnalyticsViewName { get => "Lieux favoris"; }

        public override bool IsProfileVisible => false;

        public override bool IsProfileActiveVisible => true;

        public Donneur UserProfile
        {
            get => _userProfile;
            set
            {
                if (SetProperty(ref _userProfile, value))
                {
                    // HaveFavoritePlace is computed from the profile, so it is re-announced
                    // whenever a different profile is set.
                    NotifyPropertyChanged(nameof(HaveFavoritePlace));
                }
            }
        }

        /// <summary>
        /// False when the profile or its list is null, since the lifted comparison with null yields
        /// false.
        /// </summary>
        public bool HaveFavoritePlace => _userProfile?.FavoritesPlaces?.Count() > 0;

        public override string Title => "Mes lieux favoris";

        public Command<object> DeleteItem => new Command<object>(async (object obj) => { await DeleteItemFavorite(obj); });

        /// <summary>
        /// Opens the home page as a top-level page, then clears the back stack so that going back
        /// does not return here.
        /// </summary>
        public ICommand NavigateToMap => new Command(async () => { await NavigationService.NavigateToTopLevelAsync<HomeViewModel>(); await NavigationService.RemoveBackStackAsync(); });

        public Command<FavoritePlace> NavigateToCalendar => new Command<FavoritePlace>(GoToCalendar);
                                                         
        public Command<FavoritePlace> NavigateToPledge => new Command<FavoritePlace>(GoToPledge);

        public override Task InitializeAfterNavigationAsync()
        {
            return Task.CompletedTask;
        }

        public override Task InitializeBeforeNavigationAsync()
        {
            return Task.CompletedTask;
        }

        public override async void ViewAppearing()
        {
            base.ViewAppearing();
            // Reloads on every appearance, so places, their details and their appointment flags
            // are current after returning from another page.
            await ProcessDataLoad(() => LoadFavoritePlaces(), true);
        }

        private async Task LoadFavoritePlaces()
        {
            IEnumerable<FavoritePlace> newFavoritesPlaces = await _profileService.GetFavoritePlacesAsync();
            UserProfile = _profileService.Profile;
            // When no favourites come back, the profile's list is left as it was and nothing more
            // is loaded.
            if (newFavoritesPlaces == null)
            {
                newFavoritesPlaces = new ObservableCollection<FavoritePlace>();
                return;
            }

            foreach (var place in newFavoritesPlaces)
            {
                // Each place is handled on its own: a failure is logged and the loop moves on,
                // leaving that place with whatever it already had.
                try
                {
                    // Place details are fetched only when both codes are present.
                    // CollectHaveAppointment may then replace Place with one built from a collect
                    // it found.
                    if(!string.IsNullOrEmpty(place.GroupCode) && !string.IsNullOrEmpty(place.LpCode))
                    {
                        place.Place = await _placeService.GetByFavortePlaceAsync(place);
                    }
                    place.MakeAppointments = await CollectHaveAppointment(place);
                }
                catch (Exception ex)
                {
                    Logger.Log(LogLevel.Error, null, ex);
                }

            }

            // The profile's list is replaced by a new collection holding the enriched places.
            UserProfile.FavoritesPlaces = new ObservableCollection<FavoritePlace>(newFavoritesPlaces);
        }

        private async void AddConfirmDeleteCallback(bool isPositiveReply)
        {
            if (isPositiveReply)
            {
                try
                {
                    await _profileService.RemoveFavoritePlace(_favoritePlaceToDelete.GroupCode, _favoritePlaceToDelete.LpCode);
                }
                catch (Exception ex)
                {
                    Logger.Log(LogLevel.Error, null, ex);
                    await _popupService.ShowPopup(Labels.Error, Labels.ErrorMessage, null, "OK");
                }
                UserProfile.FavoritesPlaces.Remove(_favoritePlaceToDelete);
            }
            // Cleared after either reply so that a later dialog cannot act on an old place.
            _favoritePlaceToDelete = null;
        }

        private async Task DeleteItemFavorite(object sender)
        {

            FavoritePlace favorite = sender as FavoritePlace;

            // Deletion is offered only while more than one favourite remains. With 2 places one
            // can go; with 1, the minimum-count message shows instead. A sender that is not a
            // FavoritePlace also gets that message.
            if (favorite != null && UserProfile.FavoritesPlaces.Count() > 1)
            {

                // Kept in a field because the dialog passes only the yes/no answer to
                // AddConfirmDeleteCallback.
                _favoritePlaceToDelete = favorite;

                string message = Labels.DeleteFavoritePlaceMessage;

                string titre = Labels.DeleteFavoritePlaceTitre;

                await _popupService.ShowDialogPopup(titre, message,
                                    Labels.Yes,
                                    Labels.No,
                                    AddConfirmDeleteCallback,
                                    pathImage: "ic_warning.png");
            }
            else
            {
                string message = Labels.MinFavoriteMessage;

                await _popupService.ShowPopupWithImage(null,
                                                   null,
                                                   "num_green.png",
                                                   Labels.OK,
                                                   message);
            }
        }

        private async void GoToCalendar(FavoritePlace ensemble)
        {
            try
            {
                // Only places for which CollectHaveAppointment found a collect are in the map. For
                // any other place the lookup throws and the catch shows the error popup.
                var collect = _collectsForFavoritePlace[ensemble];

                //appelle api
                collect = await _monRDVService.GetCollect(collect.Id, _openDate, _closeDate, false);
                // The refreshed collect, fetched over the same one-month window, becomes the place
                // passed to the calendar.
                var place = new Place(collect);

                // The calendar opens as a new appointment over 42 days from now, a longer span
                // than the one-month window used to find the collect.
                var parameter = new CalendarViewModelParameter
                {
                    Action = CalendarViewModelParameter.RdvAction.NewRdv,
                    Place = place,
                    IdCollecte = place.RdvCollectQUASAREL.Id,
                    StartDate = DateTime.Now,
                    EndDate = DateTime.Now.AddDays(42)

                };

                await NavigationService.NavigateToInsideParentAsync<CalendarViewModel, CalendarViewModelParameter>(parameter);
            }
            catch (Exception ex)
            {
                Logger.Log(LogLevel.Error, null, ex);
                await _popupService.ShowPopup(Labels.Error, Labels.ErrorMessage, null, "OK");
            }
        }

        private void GoToPledge(FavoritePlace ensemble)
        {
            // Builds the place straight from the favourite with no collect lookup, so this path
            // works for places without appointments.
            var place = new Place(ensemble);
            NavigationService.NavigateToInsideParentAsync<PledgeViewModel, PledgeViewModelParameter>(new PledgeViewModelParameter { Place = place });
        }

        private async Task<bool> CollectHaveAppointment(FavoritePlace ensemble)
        {
            IEnumerable<Collect> collects = null;
            try
            {
                // A failure here is only logged; collects stays null and the place counts as
                // having no appointment.
                collects = await _monRDVService.GetCollectByGroupCode(ensemble.GroupCode, _openDate, _closeDate, true);
            }
            catch (Exception ex)
            {
                _logService.Log(LogLevel.Error, null, ex);
            }

            if (collects != null && collects.Count() > 0)
            {
                // The last collect in the returned order is chosen, both as the place shown and as
                // the entry stored for GoToCalendar.
                var selectedCollect = collects.Last();
                ensemble.Place = new Place(selectedCollect);
                _collectsForFavoritePlace.Add(ensemble, collects.Last());
                return true;
            }

            return false;
        }
    }
}
