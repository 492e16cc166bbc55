using System;
using System.Linq;
using System.Threading.Tasks;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.ViewModels.Core;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.Resources;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using Xamarin.Forms;
using Quasarel.AppDonneur.Core.Configuration;
using System.Collections.Generic;

namespace Quasarel.AppDonneur.Core.ViewModels
{
	/// <summary>
	/// Booking form: checks identity details, books the slot received as parameter, then confirms
	/// it.
	/// </summary>
	public class MakeAnAppointmentViewModel : QuasarelViewModelBase<Appointment>
	{
		/// <summary>
		/// The _navigation service
		/// </summary>
		private readonly INavigationService _navigationService;
		/// <summary>
		/// The _validator service
		/// </summary>
		private readonly IDataValidatorService _validatorService;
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
		/// The _local notification service
		/// </summary>
		private readonly ILocalNotificationService _localNotificationService;
		private readonly IAppPropertiesService _appPropertiesService;
		/// <summary>
		/// The _form
		/// </summary>
		Form _form;
		/// <summary>
		/// The _on validation command
		/// </summary>
		private Command _onValidationCommand;

		private Donneur _userProfile;

		/// <summary>
		/// Gets or sets the appointment.
		/// </summary>
		/// <value>
		/// The appointment.
		/// </value>
		public Appointment Appointment { get; set; }


		/// <summary>
		/// Initializes a new instance of the <see cref="MakeAnAppointmentViewModel" /> class.
		/// </summary>
		/// <param name="navigationService">The navigation service.</param>
		/// <param name="validatorService">The validator service.</param>
		/// <param name="profileService">The profile service.</param>
		/// <param name="monRDVService">My rdv service.</param>
		/// <param name="popupService">The popup service.</param>
		/// <param name="cacheService">The cache service.</param>
		/// <param name="logProvider">Fournisseur de journaux</param>
		/// <param name="localNotificationService">Le service des notifications locales planifiées</param>
		public MakeAnAppointmentViewModel(INavigationService navigationService, IDataValidatorService validatorService, IProfileService profileService, IMonRDVService monRDVService, IPopupService popupService, ICacheService cacheService, ILogProvider logProvider, ILocalNotificationService localNotificationService, IAppPropertiesService appPropertiesService) : base(logProvider, navigationService)
		{
			_navigationService = navigationService;
			_validatorService = validatorService;
			_profileService = profileService;
			_monRDVService = monRDVService;
			_popupService = popupService;
			_cacheService = cacheService;
			_localNotificationService = localNotificationService;
			_appPropertiesService = appPropertiesService;
		}

		/// <summary>
		/// Specifies the unique name of the controller as sort by analytics.
		/// </summary>
		public override string AnalyticsViewName => "Formulaire RDV";

		/// <summary>
		/// Gets or sets the form.
		/// </summary>
		/// <value>
		/// The form.
		/// </value>
		public Form Form
		{
			get => _form;
			set
			{
				_form = value;
				NotifyPropertyChanged(nameof(Form));
				// CanValidate and ButtonValidateOpacity are derived from the form, so both are
				// re-raised when it is replaced.
				NotifyPropertyChanged(nameof(CanValidate));
				NotifyPropertyChanged(nameof(ButtonValidateOpacity));
			}
		}

		/// <summary>
		/// Gets the button validate opacity.
		/// </summary>
		public double ButtonValidateOpacity => CanValidate ? 1 : .6;

		/// <summary>
		/// Gets the can validate.
		/// </summary>
		public bool CanValidate
		{
			get
			{
				var returnValue = false;
				if (_form is not null)
				{
					// False while any mandatory field is null or empty; the optional enterprise
					// field never blocks. With no form it is also false.
					returnValue = !_form.Fields.Any(f => string.IsNullOrEmpty(f.Value) && f.IsMandatory);
				}
				return returnValue;
			}
		}

		/// <summary>
		/// Gets the OnValidationCommand command.
		/// </summary>
		public Command OnValidationCommand
		{
			get
			{
				// Built once and reused across bindings.
				return _onValidationCommand ?? (_onValidationCommand = new Command(async () =>
				{
					await Validate();
				}));
			}
		}

		/// <summary>
		/// Make An Appointment
		/// </summary>
		public override string Title => Labels.MakeAnAppointmentTitle;

		/// <summary>
		/// Initializes from navigation asynchronous.
		/// </summary>
		/// <returns></returns>
		public override Task InitializeAfterNavigationAsync()
		{
			// The slot chosen on the previous screen arrives as Parameter and is filled in and
			// sent on validation.
			Appointment = Parameter;
			_userProfile = _profileService.Profile;

			return Task.CompletedTask;
		}

		/// <summary>
		/// Performs validation stuff before the navigation process.
		/// </summary>
		private async Task Validate()
		{
			IsBusy = true;

			// Validate the form.
			CheckIfDataIsGoodFormat();

			// Checks for database user errors before continuing with appoinment making
			if (Form.Fields[4].IsNotValid)
			{
				// The birthday error is checked first so that its dedicated popup takes precedence
				// over the generic one.
				await _popupService.ShowPopupFormError(dateError: true);
				IsBusy = false;
				return;
			}
			// Validate the form.
			if (!Form.AllFieldsValide())
			{
				// Any other invalid field gets the generic form error popup.
				await _popupService.ShowPopupFormError();
				IsBusy = false;
				return;
			}

			// Filled only after validation, so ParseExact receives a date already accepted by
			// IsDate.
			FillAppointment();

			if (await BookAppointmentSuccessful())
			{
				await _popupService.ShowPopup(Labels.MakeAnAppointmentThankYou, (Color)Application.Current.Resources["DonorBlue"], Labels.MakeAnAppointmentConfirmed, null, Labels.OK);

				// The previous page is dropped from the back stack first, so going back skips it.
				await NavigationService.RemoveLastFromBackStackAsync();
				await NavigationService.GoBackAsync();
			}

			// Also reached when booking fails; the form stays open with its values.
			IsBusy = false;
		}

		/// <summary>
		/// Generates the form fiedls.
		/// </summary>
		public void GenerateFormFieds()
		{
			// Fields are added in index order 0 to 5; validation and FillAppointment read them by
			// these positions, so the order must not change.
			_form = new Form();

			FieldEntry fieldLastName = CreateFieldEntry(0, Labels.FormLastNameTitle, Labels.FormLastName, null, Labels.FormLastNameError, true);
			FieldEntry fieldFirstName = CreateFieldEntry(1, Labels.FormFirstNameTitle, Labels.FormFirstName, null, Labels.FormFirstNameError, true);
			FieldEntry fieldEmail = CreateFieldEntry(2, Labels.FormEmailTitle, Labels.FormEmail, Keyboard.Email, Labels.FormEmailError, true);
			FieldEntry fieldMobile = CreateFieldEntry(3, Labels.FormMobileTitle, Labels.FormMobile, Keyboard.Telephone, Labels.FormMobileError, true);
			FieldDatePicker fieldBirthday = CreateFieldDatePicker(4, Labels.FormBirthdayTitle, true);
			FieldEntry fieldEnterprise = CreateFieldEntry(5, Labels.FormEnterpriseTitle, Labels.FormEnterprise, null);

			// Last name
			_form.Fields.Add(fieldLastName);
			// First name
			_form.Fields.Add(fieldFirstName);
			// Email
			_form.Fields.Add(fieldEmail);
			// Mobile
			_form.Fields.Add(fieldMobile);
			// Birthday
			_form.Fields.Add(fieldBirthday);
			// Enterprise
			_form.Fields.Add(fieldEnterprise);

			// The form is assigned to the field, not the property, so the dependent properties are
			// raised here by hand.
			NotifyPropertyChanged(nameof(CanValidate));
			NotifyPropertyChanged(nameof(ButtonValidateOpacity));

			// Subscribed after all fields are added, so building the form raises no change events.
			_form.OnFieldChanged += Form_OnFieldChanged;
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
		/// Handles the OnFieldChanged event of the Form control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void Form_OnFieldChanged(object sender, EventArgs e)
		{
			NotifyPropertyChanged(nameof(CanValidate));
			NotifyPropertyChanged(nameof(ButtonValidateOpacity));
		}

		/// <summary>
		/// Creates the field entry.
		/// </summary>
		/// <param name="index">The index.</param>
		/// <param name="title">The title.</param>
		/// <param name="placeHolder">The place holder.</param>
		/// <param name="keyboard">The keyboard.</param>
		/// <param name="errorMessage">The error message.</param>
		/// <param name="isMandatory">if set to <c>true</c> [is mandatory].</param>
		/// <returns></returns>
		private FieldEntry CreateFieldEntry(int index, string title, string placeHolder, Keyboard keyboard, string errorMessage = null, bool isMandatory = false)
		{
			// Default values if no user database filled data
			string value = null;
			bool editable = true;

			// Values are prefilled from the profile only for a connected user; otherwise the
			// fields start empty.
			if (_profileService.IsConnected)
			{
				if (_userProfile == null)
				{
					_userProfile = _profileService.Profile;
				}

				switch (index)
				{
					case 0:
						value = _userProfile.LastName;
						break;
					case 1:
						value = _userProfile.FirstName;
						break;
					case 2:
						value = _userProfile.Email;
						break;
					case 3:
						value = _userProfile.MobilePhoneNumber;
						break;
					case 4:
						// Same dd/MM/yyyy format that FillAppointment parses back.
						value = _userProfile.BirthdayDate?.ToString("dd/MM/yyyy");
						break;
					default:
						value = null;
						break;
				};

				editable = true;
			}

			return new FieldEntry(keyboard, value, title, placeHolder, errorMessage, editable: editable, isMandatory: isMandatory);
		}

		/// <summary>
		/// Creates a date field.
		/// </summary>
		/// <param name="index">Index for data</param>
		/// <param name="title">Title of the field</param>
		/// <param name="isMandatory">Tells if the field is required or not</param>
		/// <returns></returns>
		private FieldDatePicker CreateFieldDatePicker(int index, string title, bool isMandatory)
		{
			// Default values if no user database filled data
			DateTime? date = null;
			bool editable = true;

			if (_profileService.IsConnected)
			{
				if (_userProfile == null)
				{
					_userProfile = _profileService.Profile;
				}

				DateTime? convertedDate;

				switch (index)
				{
					case 4:
						convertedDate = _userProfile.BirthdayDate;
						break;
					default:
						convertedDate = null;
						break;
				};

				date = convertedDate;
				editable = true;
			}

			// Without a known birthday the picker opens at today's date minus 18 years.
			return new FieldDatePicker(title, date ?? DateTime.Now.AddYears(-18), isMandatory, editable);
		}

		/// <summary>
		/// Fills the appoinement.
		/// </summary>
		private void FillAppointment()
		{
			Appointment.LastName = Form.Fields[0].Value;
			Appointment.FirstName = Form.Fields[1].Value;
			Appointment.Courriel = Form.Fields[2].Value;
			Appointment.Mobile = Form.Fields[3].Value;
			// The format is fixed to dd/MM/yyyy, matching the prefilled birthday value.
			Appointment.Birthday = DateTime.ParseExact(Form.Fields[4].Value, "dd/MM/yyyy", null);
			Appointment.Enterprise = Form.Fields[5].Value;
		}

		/// <summary>
		/// Checks if data is good format
		/// </summary>
		private void CheckIfDataIsGoodFormat()
		{
			// Check last name
			Form.Fields[0].IsNotValid = !_validatorService.IsText(Form.Fields[0].Value);
			// Check first name
			Form.Fields[1].IsNotValid = !_validatorService.IsText(Form.Fields[1].Value);
			// Check email
			Form.Fields[2].IsNotValid = !_validatorService.IsEmail(Form.Fields[2].Value);
			// Check mobile
            string mobileNumber = Form.Fields[3].Value;
            // A missing number and a badly formatted number get different messages.
            if (string.IsNullOrEmpty(mobileNumber))
            {
                Form.Fields[3].NotValidMessageError = Labels.PhoneErrorForm;
                Form.Fields[3].IsNotValid = true;
            }
            else if (!_validatorService.IsPhoneNumber(mobileNumber))
            {
                Form.Fields[3].NotValidMessageError = Labels.FormPhoneFormatError;
                Form.Fields[3].IsNotValid = true;
            }
            else
            {
                Form.Fields[3].IsNotValid = false;
            }

			// Check if birthdate is empty or invalid (29/02 with real year input, cannot use crossplatform DatePicker so this is the only way...)
			if (Form.Fields[4].Value != null)
			{
				// A null value is invalid; otherwise IsDate decides.
				Form.Fields[4].IsNotValid = !_validatorService.IsDate(Form.Fields[4].Value);
			}
			else
			{
				Form.Fields[4].IsNotValid = true;
			}
		}

		/// <summary>
		/// Booking of the appointment.
		/// </summary>
		/// <returns></returns>
		private async Task<bool> BookAppointmentSuccessful()
		{
			try
			{
				// The server's response replaces the local appointment; later steps use what it
				// returns.
				Appointment = await _monRDVService.CreateAppointment(Appointment);

				if (Appointment is not null)
				{
					// Stock historic of the appointement in the JSON file.
					_monRDVService.HistoryOfAppointment.Add(Appointment);
					// The updated history is persisted so the list screen sees the new booking.
					await _monRDVService.SaveLocalHistoryOfAppointment(_monRDVService.HistoryOfAppointment);

                    // Planifier les notifications de rappel
                    SetReminiderNotifications(Appointment);
                    
					if (_profileService.IsConnected)
					{
						await _profileService.GetDonneurEligibilityAsync();
					}
				}
				return true;
			}
			catch (Exception e)
			{
				Logger.Log(Dorbetor.Prileno.Framework.Xamarin.Models.LogLevel.Error, null, e);
				// A failed booking shows a server error and returns false, so the form stays open.
				await _popupService.ShowPopup(Labels.Error, (Color)Application.Current.Resources["DonorRed"], Labels.ServerError, null, Labels.OK);
				return false;
			}
		}

        /// <summary>
        /// Créer les notifications locales
        /// </summary>
        /// <param name="appointment"></param>
        private void SetReminiderNotifications(Appointment appointment)
        {
            // Without a time slot the stored reminders are left untouched.
            if (appointment != null && appointment.TimeSlots != null)
            {
                DateTime d_ref = DateTime.Now, rdv = appointment.TimeSlots.StartLocalDateTime;
                // Initialiser les notifications existantes suite à la création d'un nouveau rdv
                Dictionary<int, LocalNotification> localNotificationRDVs = _appPropertiesService.GetValue<Dictionary<int, LocalNotification>>(AppPropertiesConfig.LOCAL_NOTIFICATIONS_RDV_KEY);
                // A missing entry is stored as an empty dictionary so later reads can count on one
                // existing.
                if (localNotificationRDVs == null)
                {
                    localNotificationRDVs = new Dictionary<int, LocalNotification>();
                }
                // Rappel la veille du rdv, à la même heure, s'il est encore à venir
                if (rdv.AddDays(-1) > d_ref)
                {
                    LocalNotification rappel = LocalNotification.RappelJ1LocalNotification;
                    rappel.ShowDate = rdv.AddDays(-1);
                    rappel.Content = string.Format(Labels.NotifRappelDemainDescription, rdv.ToString("H:mm"));
                    _localNotificationService.Show(rappel);
                    localNotificationRDVs[appointment.Id] = rappel;
                }
                _appPropertiesService.SetValue(AppPropertiesConfig.LOCAL_NOTIFICATIONS_RDV_KEY, localNotificationRDVs, true);
            }
        }
	}
}
