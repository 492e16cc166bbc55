using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.ViewModels.Core;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using Quasarel.AppDonneur.Core.Resources;
using Xamarin.Forms;
using Quasarel.AppDonneur.Core.Configuration;
using Quasarel.AppDonneur.Core.Models.Parameters;

namespace Quasarel.AppDonneur.Core.ViewModels
{
	/// <summary>
	/// Screen listing the donor's bookings, from which each can be added to the phone calendar,
	/// edited or cancelled.
	/// </summary>
	public class MakeAnAppointmentListViewModel : QuasarelViewModelBase
	{
		/// <summary>
		/// The _navigation service
		/// </summary>
		private readonly INavigationService _navigationService;
		/// <summary>
		/// The _profile service
		/// </summary>
		private readonly IProfileService _profileService;
		/// <summary>
		/// The _my rdv service
		/// </summary>
		private readonly IMonRDVService _monRDVService;
		/// <summary>
		/// The _popup service
		/// </summary>
		private readonly IPopupService _popupService;
		/// <summary>
		/// The _cache service
		/// </summary>
		private readonly ICacheService _cacheService;
		/// <summary>
		/// The _calendar connector service
		/// </summary>
		private readonly ICalendarConnectorService _calendarConnectorService;
		/// <summary>
		/// The _app properties service
		/// </summary>
		private readonly IAppPropertiesService _appPropertiesService;
		/// <summary>
		/// The _local notification service
		/// </summary>
		private readonly ILocalNotificationService _localNotificationService;
		/// <summary>
		/// The _user profile
		/// </summary>
		private Donneur _userProfile;

		/// <summary>
		/// The _navigate to chatbot command
		/// </summary>
		private Command _navigateToChatbotCommand;
		/// <summary>
		/// The _appointments list
		/// </summary>
		private ObservableCollection<Appointment> _appointmentsList;

		/// <summary>
		/// Initializes a new instance of the <see cref="MakeAnAppointmentListViewModel" /> class.
		/// </summary>
		/// <param name="navigationService">The navigation service.</param>
		/// <param name="profileService">The profile service.</param>
		/// <param name="popupService">The popup service.</param>
		/// <param name="monRDVService">My rdv service.</param>
		/// <param name="cacheService">The cache service.</param>
		/// <param name="calendarConnectorService">The calendar connector service.</param>
		/// <param name="logProvider">Fournisseur de journaux</param>
		/// <param name="appPropertiesService">The app properties service</param>
		/// <param name="localNotificationService">The localNotificationService</param>
		public MakeAnAppointmentListViewModel(INavigationService navigationService, IProfileService profileService, IPopupService popupService, IMonRDVService monRDVService, ICacheService cacheService, ICalendarConnectorService calendarConnectorService, ILogProvider logProvider, IAppPropertiesService appPropertiesService, ILocalNotificationService localNotificationService) : base(logProvider, navigationService)
		{
			_navigationService = navigationService;
			_profileService = profileService;
			_popupService = popupService;
			_monRDVService = monRDVService;
			_cacheService = cacheService;
			_calendarConnectorService = calendarConnectorService;
			_appPropertiesService = appPropertiesService;
			_localNotificationService = localNotificationService;
		}

		/// <summary>
		/// Specifies the unique name of the controller as sort by analytics.
		/// </summary>
		public override string AnalyticsViewName => "Mes RDV";

		/// <summary>
		/// Gets or sets the user profile.
		/// </summary>
		/// <value>
		/// The user profile.
		/// </value>
		public Donneur UserProfile
		{
			get => _userProfile;
			set
			{
				// ListViewIsVisible reads the service history, not this property, so it is
				// re-raised whenever the profile really changes.
				if (SetProperty(ref _userProfile, value))
				{
					NotifyPropertyChanged(nameof(ListViewIsVisible));
				}
			}
		}

        public ObservableCollection<Appointment> AppointmentsList
		{
			get => _appointmentsList;
			set
			{
				// Replacing the collection re-raises ListViewIsVisible so the empty view and the
				// list swap together.
				if (SetProperty(ref _appointmentsList, value))
				{
					NotifyPropertyChanged(nameof(ListViewIsVisible));
				}
			}
		}

		/// <summary>
		/// Gets the MonRDV service.
		/// </summary>
		/// <value>
		/// The my rdv service.
		/// </value>
		public IMonRDVService MonRdvService => _monRDVService;

		/// <summary>
		/// Gets a value indicating whether [show noData view].
		/// </summary>
		/// <value>
		///   <c>true</c> if [show noData view]; otherwise, <c>false</c>.
		/// </value>
		public bool ListViewIsVisible => _monRDVService?.HistoryOfAppointment?.Count() > 0;

		/// <summary>
		/// Gets the add to calendar command.
		/// </summary>
		public Command<Appointment> AddToCalendar => new Command<Appointment>(async (appointment) =>
		{
			await AddToCalendarExecute(appointment);
		});

		/// <summary>
		/// Gets the cancel appointment command.
		/// </summary>
		public Command<Appointment> CancelAppointment => new Command<Appointment>(async (appointment) =>
			{
				await CancelAppointmentExecute(appointment);
			}
		);

		/// <summary>
		/// Gets the edit appointment command.
		/// </summary>
		public Command<Appointment> EditAppointment => new Command<Appointment>(async (appointment) =>
		{
			await EditAppointmentExecute(appointment);
		});

		/// <summary>
		/// Gets the OnValidationCommand command.
		/// </summary>
		public Command NavigateToChatbot
		{
			get
			{
				// Built on first access and reused, so bindings always get the same command
				// instance.
				return _navigateToChatbotCommand ?? (_navigateToChatbotCommand = new Command(async () =>
				{
					await NavigationService.NavigateToInsideParentAsync<ChatbotViewModel>();
				}));
			}
		}

		/// <summary>
		/// Gets the title.
		/// </summary>
		public override string Title => string.Empty;

		/// <summary>
		/// Initializes from navigation asynchronous.
		/// </summary>
		/// <returns></returns>
		public override Task InitializeAfterNavigationAsync()
		{
			return Task.CompletedTask;
		}

		/// <summary>
		/// Initializes the asynchronous.
		/// </summary>
		/// <returns></returns>
		public override Task InitializeBeforeNavigationAsync()
		{
			return Task.CompletedTask;
		}

		/// <summary>
		/// Executes when the view appears, <see cref="QuasarelViewModelBase.ViewAppearing" />.
		/// </summary>
		public async override void ViewAppearing()
		{
			// Async void because the base hook returns nothing; the list is reloaded every time
			// the page appears, not only on first navigation.
			base.ViewAppearing();
			await UpdateView();
		}

		/// <summary>
		/// Updates the view.
		/// </summary>
		/// <returns></returns>
		public async Task UpdateView()
		{
			// A call made while a load or delete is running is skipped, not queued.
			if (!IsBusy)
			{
				IsBusy = true;

				try
				{
					// Appointments are loaded before the profile is read, so a failing load leaves
					// the previous profile and list in place.
					var profileAppointments = await _monRDVService.LoadAllAppointments();
					UserProfile = _profileService.Profile;
					NotifyPropertyChanged(nameof(ListViewIsVisible));
					NotifyPropertyChanged(nameof(UserProfile));
					// A new collection sorted by StartDateTime, earliest first, replaces the old
					// one rather than being merged into it.
					AppointmentsList = new ObservableCollection<Appointment>(profileAppointments.OrderBy(a => a.StartDateTime));
				}
				catch (Exception e)
				{
					Logger.Log(Dorbetor.Prileno.Framework.Xamarin.Models.LogLevel.Error, null, e);
					await _popupService.ShowPopup(Labels.Error, Labels.ErrorMessage);
				}

				// Reached after success and after a handled error alike, so the screen never stays
				// busy.
				IsBusy = false;
			}
		}

		/// <summary>
		/// Confirms the delete callback.
		/// </summary>
		/// <param name="isPositiveReply">if set to <c>true</c> [is positive reply].</param>
		/// <param name="appointment">The appointment.</param>
		private async void ConfirmDeleteCallback(bool isPositiveReply, Appointment appointment)
		{
			// A negative reply leaves everything unchanged.
			if (isPositiveReply)
			{
				IsBusy = true;

				try
				{
					// The server deletion comes first; if it throws, the local history, reminders
					// and on-screen list are left untouched.
					await _monRDVService.DeleteAppointment(appointment.GetHashId(), appointment.Id);
					_monRDVService.HistoryOfAppointment.Remove(appointment);
					// The history without the cancelled booking is persisted right away, so it
					// does not come back on the next launch.
					await _monRDVService.SaveLocalHistoryOfAppointment(_monRDVService.HistoryOfAppointment);
					NotifyPropertyChanged(nameof(ListViewIsVisible));
					// Reminders are cleared only once the server has accepted the cancellation.
					RemoveRdvLocalNotification(appointment);
					AppointmentsList.Remove(appointment);

					// Eligibility is refreshed only for a connected profile.
					if (_profileService.IsConnected)
					{
						await _profileService.GetDonneurEligibilityAsync();
					}
				}
				catch (Exception e)
				{
					Logger.Log(Dorbetor.Prileno.Framework.Xamarin.Models.LogLevel.Error, null, e);
					await _popupService.ShowPopup(Labels.Error, Labels.ErrorMessage);
				}

				IsBusy = false;
			}
		}

		/// <summary>
		/// Supprimer les notifications planifiées du Rdv annulé
		/// </summary>
		/// <param name="appointment"></param>
		private void RemoveRdvLocalNotification(Appointment appointment)
		{
            // Récupérer la liste des notifications planifiées dans les propriétés de l'application 
			Dictionary<int, LocalNotification> localNotificationRDVs = _appPropertiesService.GetValue<Dictionary<int, LocalNotification>>(AppPropertiesConfig.LOCAL_NOTIFICATIONS_RDV_KEY);
            // Si la liste si est produite 
            if(localNotificationRDVs != null)
            {
                // Récupérer la date courante 
                DateTime now = System.DateTime.Now;
                // Nettoyer la liste des anciennes notifications 
                localNotificationRDVs = localNotificationRDVs.Where(n => n.Value.ShowDate >= now).ToDictionary((p) => p.Key, (p) => p.Value);
                // Recheche de la notification du rendez-vous supprimé dans la liste 
                if (localNotificationRDVs.ContainsKey(appointment.Id))
                {
                    // L'id de la notification est l'id du RDV. Supprimer la notification planifiée du système via le service de notifications locales 
                    _localNotificationService.Cancel(localNotificationRDVs[appointment.Id].Id);
                    // Supprimer l'entrée dans le dictionnaire par id du rendez-vous 
                    localNotificationRDVs.Remove(appointment.Id);
                }
                // Mettre à jour le dictionnaire dans les propirétés de l'application 
                _appPropertiesService.SetValue(AppPropertiesConfig.LOCAL_NOTIFICATIONS_RDV_KEY, localNotificationRDVs, true);
            }
		}

		/// <summary>
		/// Adds to calendar execute.
		/// </summary>
		/// <param name="appointment">The appointment.</param>
		/// <returns></returns>
		private async Task AddToCalendarExecute(Appointment appointment)
		{
			// When calendar permission is refused, no event is created and nothing is shown.
			if (await _calendarConnectorService.RequestCalendarPermissionIfNecessaryAsync())
			{
				var subject = Labels.CalendarEventTitleRdvBlood;
				// The title defaults to blood; plasma is checked before platelets, so an
				// appointment flagged as both gets the plasma title.
				if (appointment.IsTypeDonationPlasma)
				{
					subject = Labels.CalendarEventTitleRdvPlasma;
				}
				else if (appointment.IsTypeDonationPlatelets)
				{
					subject = Labels.CalendarEventTitleRdvPlatelets;
				}
				// The modification and cancellation links share the same base and the same hash id
				// and differ only in their path segment.
				var modificationUrl = $"{Config.AppConfig.MonRdvWebsite}collecte/modification/{appointment.GetHashId()}";
				var annulationUrl = $"{Config.AppConfig.MonRdvWebsite}collecte/annulation/{appointment.GetHashId()}";
				// Argument order must match the placeholders of CalendarEventSubjectRdv: address,
				// contraindications link, modification link, cancellation link.
				var appointmentDetails = String.Format(Labels.CalendarEventSubjectRdv, appointment.PlaceOfAppointment.CompleteAddress, Config.AppConfig.ContreIndicationsUrl, modificationUrl, annulationUrl);
				// Local start and default end times are passed, so the event shows at the slot's
				// local hour.
				_calendarConnectorService.AddAppointment(appointment.TimeSlots.StartLocalDateTime, appointment.TimeSlots.DefaultEndLocalDatetime, subject, appointment.PlaceOfAppointment.CompleteAddress, appointmentDetails, false, AppointmentReminder.none, AppointmentStatus.busy);
			}
		}

		/// <summary>
		/// Confirms the cancel appointment.
		/// </summary>
		/// <param name="appointment">The appointment.</param>
		/// <returns></returns>
		private async Task CancelAppointmentExecute(Appointment appointment)
		{
			// Only opens the dialog; the deletion runs later in the callback, after this command
			// has returned.
			await _popupService.ShowDialogPopup(Labels.ConfirmCancel, Labels.DeleteAppointment, Labels.Yes, Labels.No, (isPositiveReply) => ConfirmDeleteCallback(isPositiveReply, appointment));
		}

		/// <summary>
		/// Edits the appointment.
		/// </summary>
		/// <param name="appointment">The appointment.</param>
		/// <returns></returns>
		private async Task EditAppointmentExecute(Appointment appointment)
		{
			// The search window runs from now to 42 days after the appointment date, at midnight;
			// a booking on 10 March gives an end date of 21 April 00:00.
			CalendarViewModelParameter parameter = new CalendarViewModelParameter
			{
				Action = CalendarViewModelParameter.RdvAction.EditRdv,
				Appointment = appointment,
				Place = appointment.PlaceOfAppointment,
				IdCollecte = appointment.IDCollecte,
				StartDate = DateTime.Now,
				EndDate = appointment.TimeSlots.StartDateTime.Date.AddDays(42) // 6 semaines à partir de la date du rendez-vous
            };
			
			// The calendar screen receives the existing appointment along with its place and
			// IdCollecte for the edit.
			await NavigationService.NavigateToAsync<CalendarViewModel, CalendarViewModelParameter>(parameter);
		}
	}
}
