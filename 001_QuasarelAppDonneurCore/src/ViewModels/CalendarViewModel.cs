/*
 * Lets the user pick a donation type, a day and a time slot for a blood donation appointment, then
 * either starts a new booking or reschedules an existing one. After navigation, the view model
 * loads the available slots from one or more collects and builds the list of donation types. It
 * then marks the calendar days that have slots of the chosen type, so selecting a type, then a
 * day, then a slot narrows the choice step by step. Validation goes to the booking screen for a
 * new appointment, or saves the edit, updates the local history and moves the reminder
 * notification.
 */
using static Quasarel.AppDonneur.Core.Configuration.Config;
using Quasarel.AppDonneur.Core.Extensions;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Models.Parameters;
using Quasarel.AppDonneur.Core.Resources;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.ViewModels.Core;
using Dorbetor.Prileno.Framework.Xamarin.Core.Enums;
using Dorbetor.Prileno.Framework.Xamarin.Extensions;
using Dorbetor.Prileno.Framework.Xamarin.Models;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using Dorbetor.Prileno.Framework.Xamarin.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using XamForms.Controls;

namespace Quasarel.AppDonneur.Core.ViewModels
{
    public class CalendarViewModel : QuasarelViewModelBase<CalendarViewModelParameter>
    {
        private readonly INavigationService _navigationService;
        private readonly IMonRDVService _monRDVService;
        private readonly IPopupService _popupService;
        private readonly IProfileService _profileService;
        private readonly ILocalNotificationService _localNotificationService;
        private readonly IAppPropertiesService _appPropertiesService;

        /// <summary>
        /// Cached so that ChangeCanExecute reaches the same Command instance the view is bound to.
        /// </summary>
        private Command _validateCommand;
        private bool _buttonIsEnable;
        private DateTime? _selectedDate;
        private ObservableCollection<DateTime> _yearMonthList;
        private DateTime _selectedYearMonth;
        private Place _selectedPlace;
        private ObservableCollection<SpecialDate> _specialDates;
        private ObservableCollection<TypeDon> _typesDonList;
        public TypeDon _selectedTypeDon;
        /// <summary>
        /// Every slot grouped by its start day as a "dd MM yyyy" key, built once in
        /// InitializeTypesDon and filtered by donation type in UpdateSpecialDates.
        /// </summary>
        private IEnumerable<IGrouping<string, TimeSlotsGroup>> _allGroupedTimeSlots;
        private int _yearMonthSelectedIndex;
        private ObservableCollection<TimeSlotsGroup> _timeSlotsVisible;
        private TimeSlotsGroup _timeSlotSelected;
        private bool _isTypeDonEnabled;

        public IInteraction ShowCalendar { get; set; }

        public IInteraction UnselectDateInteraction { get; set; }

        /// <summary>
        /// Starts on today with the time part removed, until slots are loaded and the first month
        /// with availability is shown.
        /// </summary>
        private DateTime _calendarStartDate = DateTime.Now.Date;

        public CalendarViewModel(
            INavigationService navigationService,
            IMonRDVService collectService,
            ILogProvider logProvider,
            IMonRDVService monRDVService,
            IPopupService popupService,
            IProfileService profileService,
            ILocalNotificationService localNotificationService,
            IAppPropertiesService appPropertiesService) : base(logProvider, navigationService)
        {
            // The constructor only stores services; no data is loaded until
            // InitializeAfterNavigationAsync runs.
            _navigationService = navigationService;
            _monRDVService = monRDVService;
            _popupService = popupService;
            _profileService = profileService;
            _localNotificationService = localNotificationService;
            _appPropertiesService = appPropertiesService;

            // Initialisation des liste de date pour le picker du mois courant
            YearMonthList = new ObservableCollection<DateTime>(DateTime.Now.MonthsBetween(DateTime.Now.AddYears(1)));
        }

        public override string AnalyticsViewName => "Calendrier RDV";

        /// <summary>
        /// Filled once per initialisation with only the available slots, each tagged with its
        /// collect id and merged into a TimeSlotsGroup per GroupingKey.
        /// </summary>
        public List<TimeSlotsGroup> AllTimeSlots { get; private set; }

        public ObservableCollection<TimeSlotsGroup> TimeSlotsVisible
        {
            get => _timeSlotsVisible;
            set => SetProperty(ref _timeSlotsVisible, value);
        }

        public TimeSlotsGroup TimeSlotSelected
        {
            get => _timeSlotSelected;
            set
            {
                // The IsSelected flags are kept exclusive, so only the chosen group is
                // highlighted; assigning null clears every flag.
                if (SetProperty(ref _timeSlotSelected, value))
                {
                    if (TimeSlotsVisible != null && TimeSlotsVisible.Any())
                    {
                        foreach (TimeSlotsGroup ts in TimeSlotsVisible)
                        {
                            if (ts != _timeSlotSelected)
                            {
                                ts.IsSelected = false;
                            }

                            if (_timeSlotSelected != null)
                            {
                                _timeSlotSelected.IsSelected = true;
                            }

                            // CanExecute is run here for its side effect of refreshing
                            // ButtonIsEnable; the command is refreshed separately below, even when
                            // no slots are visible.
                            CanExecute();
                        }
                    }

                    _validateCommand?.ChangeCanExecute();
                }
            }
        }

        public Place SelectedPlace
        {
            get => _selectedPlace;
            set => SetProperty(ref _selectedPlace, value);
        }

        public ObservableCollection<SpecialDate> SpecialDates
        {
            get => _specialDates;
            set => SetProperty(ref _specialDates, value);
        }

        public ObservableCollection<TypeDon> TypesDonList
        {
            get => _typesDonList;
            set => SetProperty(ref _typesDonList, value);
        }

        public TypeDon SelectedTypeDon
        {
            get => _selectedTypeDon;
            set
            {
                if (SetProperty(ref _selectedTypeDon, value))
                {
                    // TypesDonList must already be set before a type is assigned, which
                    // InitializeTypesDon ensures by building the list first.
                    foreach (TypeDon type in TypesDonList)
                    {
                        type.IsActive = false;
                    }

                    _selectedTypeDon.IsActive = true;
                    // Changing the type rebuilds the calendar's marked days, and that also clears
                    // any selected date and slot.
                    UpdateSpecialDates();
                }
            }
        }

        public DateTime? SelectedDate
        {
            get => _selectedDate;
            set
            {
                if (SetProperty(ref _selectedDate, value))
                {
                    // Any earlier slot choice belongs to the old day, so it is dropped before the
                    // new day's slots are computed.
                    TimeSlotSelected = null;

                    if (value == null)
                    {
                        // A cleared date lets the view reset its calendar selection through the
                        // interaction.
                        UnselectDateInteraction?.Raise();
                    }
                    else
                    {
                        // Recherche des disponibilités
                        IEnumerable<TimeSlotsGroup> result = AllTimeSlots.Where(ts =>
                            ts.StartDateTime.ToString("dd MM yyyy") == _selectedDate.GetValueOrDefault().ToString("dd MM yyyy") && ts.TypeDon.Equals(SelectedTypeDon));
                        // Days are compared through their "dd MM yyyy" text, so the time of day is
                        // ignored; only slots of the current donation type are kept, sorted by
                        // local start time.
                        if (result != null)
                        {
                            TimeSlotsVisible = new ObservableCollection<TimeSlotsGroup>(result.OrderBy(ts => ts.StartLocalDateTime));
                        }
                    }

                    // TimeSlotIsVisible is derived from SelectedDate and has no setter of its own,
                    // so its change has to be announced here.
                    NotifyPropertyChanged(nameof(TimeSlotIsVisible));
                }
            }
        }

        public bool TimeSlotIsVisible => SelectedDate != null;

        public bool ButtonIsEnable
        {
            get => _buttonIsEnable;
            set
            {
                // Always raises the notification, even when the value is unchanged.
                _buttonIsEnable = value;
                NotifyPropertyChanged(nameof(ButtonIsEnable));
            }
        }

        public ObservableCollection<DateTime> YearMonthList
        {
            get => _yearMonthList;
            set => SetProperty(ref _yearMonthList, value);
        }

        public DateTime YearMonthSelected
        {
            get => _selectedYearMonth;
            set
            {
                if (SetProperty(ref _selectedYearMonth, value))
                {
                    // The calendar control is moved to the first day of the chosen month.
                    CalendarStartDate = new DateTime(_selectedYearMonth.Year, _selectedYearMonth.Month, 1);
                }
            }
        }

        public int YearMonthSelectedIndex
        {
            get => _yearMonthSelectedIndex;
            set => SetProperty(ref _yearMonthSelectedIndex, value);
        }

        public DateTime CalendarStartDate
        {
            get => _calendarStartDate;
            set => SetProperty(ref _calendarStartDate, value);
        }

        public bool IsTypeDonEnabled
        {
            get => _isTypeDonEnabled;
            set => SetProperty(ref _isTypeDonEnabled, value);
        }

        /// <summary>
        /// Created on first read and then reused, with CanExecute deciding whether the validate
        /// button can fire.
        /// </summary>
        public ICommand ValidateCommand => _validateCommand ?? (_validateCommand = new Command(async () =>
        {
            await Validate();
        }, CanExecute));

        public override string Title => Labels.CalendarTitle;

        /// <summary>
        /// Each read creates a new Command; the index stops at 0 and does not wrap around.
        /// </summary>
        public ICommand YearMonthBackCommand => new Command(() =>
        {
            if (YearMonthSelectedIndex > 0)
            {
                YearMonthSelectedIndex--;
            }
        });

        public ICommand YearMonthNextCommand => new Command(() =>
        {
            // Moves forward only while a next entry exists; with 13 months, index 11 goes to 12
            // but index 12 stays put. If YearMonthList is null the lifted comparison is false and
            // nothing moves.
            if (YearMonthSelectedIndex <= YearMonthList?.Count() - 2)
            {
                YearMonthSelectedIndex++;
            }
        });

        public override async Task InitializeAfterNavigationAsync()
        {
            // Without a parameter the screen stays empty and nothing is fetched.
            if (Parameter != null)
            {
                IsBusy = true;

                // Tentative d'affichage des RDVs disponibles
                try
                {
                    #region Ajustements
                    DateTime starDate = Parameter.StartDate ?? DateTime.Now.Date;
                    // When no range is given, the search covers 84 days from today.
                    DateTime endDate = Parameter.EndDate ?? DateTime.Now.Date.AddDays(84);
                    SelectedPlace = Parameter.Place;

                    IEnumerable<Collect> collects;
                    // All three codes must be present to search a whole group of collects;
                    // otherwise a single collect is loaded by id.
                    if (!string.IsNullOrEmpty(Parameter.RegionCode) && !string.IsNullOrEmpty(Parameter.LpCode) &&
                        !string.IsNullOrEmpty(Parameter.GroupCode))
                    {
                        collects = await _monRDVService.GetCollects(Parameter.RegionCode, Parameter.GroupCode, Parameter.LpCode, starDate, endDate);
                    }
                    else if (Parameter.IdCollecte != null)
                    {
                        // Obtenir l'id de la collecte correspondante au rdv qu'on modifie
                        Collect collect = await _monRDVService.GetCollect((int)Parameter.IdCollecte, starDate, endDate);
                        // When editing, the place comes from the collect unless the caller already
                        // supplied one.
                        SelectedPlace ??= new Place(collect);
                        collects = new List<Collect> { collect };
                    }
                    else
                    {
                        // Raised inside the try block, so it ends up in the catch below: it is
                        // logged and the error dialog offering the website is shown.
                        throw new ArgumentNullException(nameof(Parameter) + "." + nameof(Parameter.IdCollecte), nameof(CalendarViewModelParameter) + "." + nameof(CalendarViewModelParameter.IdCollecte) + " doit avoir une valeur si la regioncode, grcode et lp code ne sont pas renseignés");
                    }

                    // The slot objects are changed in place so that each one carries the id of the
                    // collect it came from, which ValidateNewRdv needs later.
                    AllTimeSlots = collects.SelectMany(c => c.TimeSlotsList
                                                             .Where(t => t.IsAvailable)
                                                             .Select(t =>
                                                             {
                                                                 t.IdCollecte = c.Id;
                                                                 return t;
                                                             }))
                                             .GroupBy(t => t.GroupingKey)
                                             .Select(g => new TimeSlotsGroup(g))
                                             .ToList();

                    #endregion

                    // This sets the selected type, and through it SpecialDates, which the check
                    // below depends on.
                    InitializeTypesDon();

                    if (SpecialDates != null && SpecialDates.Any())
                    {
                        DateTime minSpecialDate = SpecialDates.Min(sp => sp.Date);
                        // The earliest marked day decides which month the calendar opens on.
                        CalendarStartDate = new DateTime(minSpecialDate.Year, minSpecialDate.Month, 1);

                        // On se positionne sur le premier mois contenant des specialDates avec slots disponible
                        DateTime? yearMonthSelected = YearMonthList
                            .Where(ym => ym.Year == CalendarStartDate.Year && ym.Month == CalendarStartDate.Month)
                            .Cast<DateTime?>()
                            .FirstOrDefault();

                        // The Cast to DateTime? makes FirstOrDefault return null when no month
                        // matches, rather than DateTime.MinValue.
                        if (yearMonthSelected != null)
                        {
                            YearMonthSelected = yearMonthSelected.GetValueOrDefault();
                        }
                        else
                        {
                            // Cas de modification de rdv
                            YearMonthSelected = YearMonthList[0];
                        }

                        ShowCalendar?.Raise();
                    }
                    else
                    {
                        // Si pas de disponibilité alors modale pour rediriger les utilisateurs vers le site
                        await _popupService.ShowPopup(Labels.Information, Labels.RdvNoSlotLeftShort, null, Labels.RdvNoSlotLeftBack);
                        // With no available slots of any type, the user is sent back to the map
                        // after the popup.
                        await _navigationService.NavigateToInsideParentAsync<MapViewModel>();
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log(LogLevel.Error, null, ex);

                    await _popupService.ShowDialogPopup(Labels.Error, Labels.ErrorRdvSlotsFetching, Labels.ErrorRdvOpenWebsite, Labels.OK, ErrorPopupCallBack);
                }
                finally
                {
                    // The busy flag is cleared whether loading succeeded, failed or found nothing.
                    IsBusy = false;
                }
            }
        }

        public override Task InitializeBeforeNavigationAsync() => Task.CompletedTask;

        public override bool OnBackKeyPressed(BackKeyPressedSource source, object parameter = null)
        {
            // Clearing the date resets the slot selection and raises UnselectDateInteraction
            // before the base handling runs.
            SelectedDate = null;
            return base.OnBackKeyPressed(source, parameter);
        }

        /// <summary>
        /// Turns a day into a calendar mark that can be tapped and has no border.
        /// </summary>
        private static SpecialDate CreateAvailableDate(DateTime dateTime)
        {
            return new SpecialDate(dateTime)
            {
                Selectable = true,
                BorderWidth = 0
            };
        }

        /// <summary>
        /// Allowed only when a day is chosen and a slot is selected; it also keeps ButtonIsEnable
        /// in step so the button's look follows the command.
        /// </summary>
        public bool CanExecute()
        {
            bool isActive = false;
            if (TimeSlotIsVisible && TimeSlotSelected != null)
            {
                isActive = true;
            }
            ButtonIsEnable = isActive;
            return isActive;
        }

        /// <summary>
        /// Works out which donation type to preselect as a key compared against TypeDon.Key. When
        /// editing, the appointment's flags decide, checked as platelets, then plasma, then blood,
        /// and the result is empty if no flag is set. When booking, the raw "Plaquette" value is
        /// turned into its label, any other value is passed through unchanged, and an empty value
        /// means blood.
        /// </summary>
        private string TransfoTypeRdv(CalendarViewModelParameter param)
        {
            string typeRdv = "";

            if (param.Appointment != null)
            {
                // Pour la modification de rdv
                if (param.Appointment.IsTypeDonationPlatelets)
                    typeRdv = Labels.Plaquette;
                else if (param.Appointment.IsTypeDonationPlasma)
                    typeRdv = Labels.Plasma;
                else if (param.Appointment.IsTypeDonationBlood)
                    typeRdv = Labels.Sang;
            }
            else
            {
                // Pour la prise de rdv
                if (!string.IsNullOrEmpty(param.TypeDon))
                {
                    if (param.TypeDon == "Plaquette")
                    {
                        typeRdv = Labels.Plaquette;
                    }
                    else
                    {
                        typeRdv = param.TypeDon;
                    }
                }
                else
                {
                    typeRdv = Labels.Sang;
                }
            }

            return typeRdv;
        }

        private void InitializeTypesDon()
        {
            // Only types that actually have available slots appear, listed by their Index.
            TypesDonList = 
                new ObservableCollection<TypeDon>(
                    AllTimeSlots
                    .GroupBy(ts => ts.TypeDon)
                    .Select(g => g.Key)
                    .OrderBy(td => td.Index));
            
            // Filtrage par date
            _allGroupedTimeSlots = AllTimeSlots
                                      .GroupBy(ts => ts.StartDateTime.ToString("dd MM yyyy"));

            // An empty or unknown type falls back to the first type in the list.
            string TypeChoisi = TransfoTypeRdv(Parameter);

            //Condition pour vérifier si le type à faire est valide.
            if (!string.IsNullOrEmpty(TypeChoisi) && _typesDonList.Any(t => t.Key.Equals(TypeChoisi, StringComparison.CurrentCultureIgnoreCase)))
            {
                // Keys are matched ignoring case under the current culture.
                SelectedTypeDon = _typesDonList?.FirstOrDefault(t => t.Key.Equals(TypeChoisi, StringComparison.CurrentCultureIgnoreCase));
            }
            else
            {
                SelectedTypeDon = _typesDonList?.FirstOrDefault();
            }

            // The type can be changed only when booking a new appointment; when editing, it stays
            // on the appointment's own type.
            IsTypeDonEnabled = Parameter?.Action == CalendarViewModelParameter.RdvAction.NewRdv;
        }

        private async Task Validate()
        {
            // Every action other than EditRdv is handled as a new booking.
            if (Parameter.Action == CalendarViewModelParameter.RdvAction.EditRdv)
            {
                await ValidateEditRdv();
            }
            else
            {
                await ValidateNewRdv();
            }
        }

        private void UpdateSpecialDates()
        {
            if (_allGroupedTimeSlots != null)
            {
                // Clearing the date first drops the slot selection, since it may belong to the
                // previous type.
                SelectedDate = null;

                List<SpecialDate> dates = new List<SpecialDate>();
                foreach (IGrouping<string, TimeSlotsGroup> ts in _allGroupedTimeSlots)
                {
                    // Recherche des disponibilités par type de don
                    if (ts.Any(ts => ts.TypeDon.Equals(SelectedTypeDon)))
                    {
                        // The day key is parsed back using the same "dd MM yyyy" pattern it was
                        // written with; a null provider means the current culture is used.
                        SpecialDate date = CreateAvailableDate(DateTime.ParseExact(ts.Key, "dd MM yyyy", null));
                        dates.Add(date);
                    }
                }
                SpecialDates = new ObservableCollection<SpecialDate>(dates);
            }
        }

        private async Task ValidateNewRdv()
        {
            TimeSlotsGroup selectedTimeSlots = TimeSlotSelected;
            // Nothing happens if no slot is selected or if it has no collect id.
            if (selectedTimeSlots != null && selectedTimeSlots.IdCollecte != null)
            {
                // The group's first slot stands for the whole group when building the appointment.
                Appointment appointment = new Appointment
                {
                    IDCollecte = selectedTimeSlots.IdCollecte.Value,
                    IDTimeSlots = selectedTimeSlots.FirstTimeSlot.ID,
                    IsFixedHours = selectedTimeSlots.FirstTimeSlot.IsFixedHours,
                    PlaceOfAppointment = SelectedPlace,
                    TimeSlots = selectedTimeSlots.FirstTimeSlot,
                    DonneurIdentifiantMDD = GetDonneurIdentifiantMDD()
                };

                await _navigationService.NavigateToInsideParentAsync<MakeAnAppointmentViewModel, Appointment>(appointment);
            }
        }

        private async Task ValidateEditRdv()
        {
            IsBusy = true;

            Appointment appointment = Parameter.Appointment;
            appointment.DonneurIdentifiantMDD = GetDonneurIdentifiantMDD();

            // The hash is taken before SetTimeSlot, so it is computed from the appointment's state
            // before the new slot is applied.
            string hashId = appointment.GetHashId();
            // The parameter's appointment object itself is updated, and GoBackAsync later hands it
            // back to the caller.
            appointment.SetTimeSlot(TimeSlotSelected.FirstTimeSlot);

            try
            {
                await _monRDVService.EditAppointment(appointment, hashId);
                // The matching local history entry, if any, gets the same slot before the history
                // is saved.
                _monRDVService.HistoryOfAppointment?.FirstOrDefault(a => a.Id == appointment.Id)?.SetTimeSlot(appointment.TimeSlots);
                await _monRDVService.SaveLocalHistoryOfAppointment(_monRDVService.HistoryOfAppointment);
                EditRdvLocalNotification(appointment);

                // Envoi d'un popup de modification réussie
                await _popupService.ShowPopup(Labels.Information, Labels.EditRdvConfirmation);
                await _navigationService.GoBackAsync(appointment);

                // Eligibility is refreshed only for a signed-in user, once the user is already
                // back on the previous screen.
                if (_profileService.IsConnected)
                {
                    await _profileService.GetDonneurEligibilityAsync();
                }
            }
            catch (Exception ex)
            {
                Logger.Log(LogLevel.Error, null, ex);

                // Any failure in the remote edit, the save, the notification or the navigation
                // ends here with a generic error popup.
                await _popupService.ShowPopup(Labels.Error, Labels.ErrorMessage);
            }

            // This reset is outside the try block, so it still runs after a caught failure.
            IsBusy = false;
        }

        /// <summary>
        /// Annule la notification préalablement affichée pour rappel du rdv et éventuellement en affiche une nouvelle
        /// </summary>
        /// <param name="appointment"></param>
        private void EditRdvLocalNotification(Appointment appointment)
        {
            // Reminders are stored by appointment id under one app property, and that property is
            // missing until the first one is saved.
            Dictionary<int, LocalNotification> notifsByRdv = _appPropertiesService.GetValue<Dictionary<int, LocalNotification>>("LOCAL_NOTIFICATIONS_RDV_KEY");
            if (notifsByRdv == null)
            {
                notifsByRdv = new Dictionary<int, LocalNotification>();
            }

            // On enlève les éventuelles notifs dépassées qui n'ont pas été supprimées par erreur
            DateTime now = DateTime.Now;
            // Reminders whose show date has already passed are dropped before the dictionary is
            // saved again.
            notifsByRdv = notifsByRdv.Where(n => n.Value.ShowDate >= now)
                                     .ToDictionary(p => p.Key, p => p.Value);

            //S'il y a déjà une notif prévue pour ce rdv, elle est annulée
            if (notifsByRdv.ContainsKey(appointment.Id))
            {
                _localNotificationService.Cancel(notifsByRdv[appointment.Id].Id);
                notifsByRdv.Remove(appointment.Id);
            }

            // Et on ajoute la nouvelle
            DateTime appointmentDateTime = appointment.TimeSlots.StartLocalDateTime;
            // The reminder is set for one day before the new start, and its text shows the time as
            // "H:mm" without a leading zero, so nine past nine in the morning reads "9:09".
            LocalNotification newLocalNotif = LocalNotification.RappelJ1LocalNotification;
            newLocalNotif.ShowDate = appointmentDateTime.AddDays(-1);
            newLocalNotif.Content = string.Format(Labels.NotifRappelDemainDescription, appointmentDateTime.ToString("H:mm"));
            _localNotificationService.Show(newLocalNotif);

            notifsByRdv.Add(appointment.Id, newLocalNotif);
            // The whole dictionary, now holding the new reminder, overwrites the stored one.
            _appPropertiesService.SetValue("LOCAL_NOTIFICATIONS_RDV_KEY", notifsByRdv, true);
        }

        private string GetDonneurIdentifiantMDD()
        {
            // The identifier is returned only for a signed-in user, and is null otherwise or when
            // no profile is loaded.
            return _profileService.IsConnected ? _profileService.Profile?.IdentifiantMDD : null;
        }

        /// <summary>
        /// Used as the error dialog callback: a positive reply opens the appointment website, and
        /// either answer then leaves this screen.
        /// </summary>
        private async void ErrorPopupCallBack(bool isPositiveReply)
        {
            if (isPositiveReply)
            {
                Device.OpenUri(new Uri(AppConfig.MonRdvWebsite));
            }

            await NavigationService.GoBackAsync();
        }
    }
}
