/*
 * Builds and runs the donor details form of the sign-up flow. LoadForm creates a keyed Form of
 * entry, picker and date fields, fills the country picker from the profile service and signals
 * FormReadyInteraction. It then hooks field changes so that CanValidate and the validate button's
 * opacity are re-notified whenever a field reports a change. Loading failures are logged and shown
 * through IsDataError, and ReloadFormCommand reruns the whole load. ApplyChanges copies field
 * values into a Donneur profile using culture-aware conversions and looks up the chosen country
 * again by its key.
 */
using Quasarel.AppDonneur.Core.Models;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using System.Linq;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using Dorbetor.Prileno.Framework.Xamarin.ViewModels;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.Resources;
using System.Collections.Generic;

namespace Quasarel.AppDonneur.Core.ViewModels
{
    public class AuthenticationInfosViewModel : ViewModelBase
    {
        private Form _form;
        private bool _isDataAvailable;
        private bool _isDataError;
        private readonly IProfileService _profileService;

        #region FormsField_Key

        /// <summary>
        /// Keys under which each field is stored in the Form indexer. GenerateFormFields, GetPays,
        /// GetSelectedPays and ApplyChanges must use the same key to reach the same field.
        /// </summary>
        private const string _formFieldCiviliteKey = "formFieldCiviliteKey";
        private const string _formFieldLastNameKey = "formFieldLastNameKey";
        private const string _formFieldLastName2Key = "formFieldLastName2Key";
        private const string _formFieldFirstNameKey = "formFieldFirstNameKey";
        private const string _formFieldBirthdayKey = "formFieldBirthdayKey";
        private const string _formFieldPlaceBirthdayKey = "formFieldPlaceBirthdayKey";
        private const string _formFieldStreetKey = "formFieldStreetKey";
        private const string _formFieldApartmentKey = "formFieldApartmentKey";
        private const string _formFieldResidencyKey = "formFieldResidencyKey";
        private const string _formFieldBPKey = "formFieldBPKey";
        private const string _formFieldZipCodeKey = "formFieldZipCodeKey";
        private const string _formFieldVilleKey = "formFieldVilleKey";
        private const string _formFieldPaysKey = "formFieldPaysKey";
        private const string _formFieldHomePhoneNumberKey = "formFieldHomePhoneNumberKey";
        private const string _formFieldMobilePhoneNumberKey = "formFieldMobilePhoneNumberKey";
        private const string _formFieldWorkPhoneNumberKey = "formFieldWorkPhoneNumberKey";
        private const string _formFieldEmailKey = "formFieldEmailKey";
        private const string _formFieldWeightKey = "formFieldWeightKey";
        private const string _formFieldSizeKey = "formFieldSizeKey";
        #endregion

        public AuthenticationInfosViewModel(INavigationService navigationService, ILogProvider logProvider, IProfileService profileService)
            : base(logProvider, navigationService)
        {
            _profileService = profileService;
        }

        #region Commands
        public ICommand ValidateCommand =>
                 new Command(async () =>
                 {
                     await Validate();
                 }
             );

        public Command ReloadFormCommand => new Command(async () => await LoadForm());
        #endregion


        #region Properties

        public override string Title => Labels.AuthentificationTitle;
        /// <summary>
        /// Set from outside and raised with a null-conditional call, so loading still completes
        /// when no interaction has been attached.
        /// </summary>
        public IInteraction FormReadyInteraction { get; set; }

        /// <summary>
        /// The setter notifies even when the same instance is assigned. GenerateFormFields skips it
        /// by writing _form directly, so loading raises no Form change notification.
        /// </summary>
        public Form Form
        {
            get => _form;
            set
            {
                _form = value;
                NotifyPropertyChanged(nameof(Form));
            }
        }

        public bool IsDataAvailable
        {
            get => _isDataAvailable;
            set
            {
                SetProperty(ref _isDataAvailable, value);
            }
        }

        public bool IsDataError
        {
            get => _isDataError;
            set
            {
                SetProperty(ref _isDataError, value);
            }
        }

        /// <summary>
        /// True only when a form exists and no field marked mandatory has a null or empty value. An
        /// empty last name keeps it false, while an empty second last name does not. It is false
        /// before the first load.
        /// </summary>
        public bool CanValidate
        {
            get
            {
                bool result = false;
                if (_form != null)
                {
                    result = !_form.Fields.Any(f => string.IsNullOrEmpty(f.Value) && f.IsMandatory);
                }
                return result;
            }
        }

        /// <summary>
        /// The validate button is fully opaque when validation is possible and dimmed to 0.6
        /// otherwise. With no backing field, it changes only when notified together with
        /// CanValidate.
        /// </summary>
        public double ButtonValidateOpacity => CanValidate ? 1 : 0.6;
        #endregion

        #region Override methods

        public override async Task InitializeAfterNavigationAsync()
        {
            await LoadForm();
        }

        public override Task InitializeBeforeNavigationAsync()
        {
            return Task.CompletedTask;
        }
        #endregion

        #region private methods

        /// <summary>
        /// Each call starts from scratch: both flags are cleared and a new form is generated, so a
        /// reload discards earlier input. The change handler is attached to the new form after the
        /// countries are loaded, and the two computed properties are re-notified for the new form's
        /// mandatory fields. Any exception, including one from the country service, is logged and
        /// sets IsDataError. IsBusy is cleared after the try/catch, which catches every exception,
        /// so it is reached on both paths.
        /// </summary>
        private async Task LoadForm()
        {
            IsBusy = true;   
            IsDataError = false;
            IsDataAvailable = false;

            try
            {
                GenerateFormFields();
               
                await GetPays();

                FormReadyInteraction?.Raise();
                Form.OnFieldChanged += Form_OnFieldChanged;
                NotifyPropertyChanged(nameof(CanValidate));
                NotifyPropertyChanged(nameof(ButtonValidateOpacity));

                IsDataAvailable = true;
            }
            catch (Exception e)
            {             
                Logger.Error(e);
                IsDataError = true;
            }
            IsBusy = false;
        }

        /// <summary>
        /// Raised by the form when a field changes. It only re-notifies the two computed
        /// properties, because their values are read fresh from the form.
        /// </summary>
        private void Form_OnFieldChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(nameof(CanValidate));
            NotifyPropertyChanged(nameof(ButtonValidateOpacity));
        }

        /// <summary>
        /// Waits a fixed one second with IsBusy set, pushes the phone check page and only then
        /// removes the back stack. The form's values are neither read nor sent here.
        /// </summary>
        private async Task Validate()
        {
            IsBusy = true;
            await Task.Delay(1000);
            await NavigationService.NavigateToInsideParentAsync<AuthenticationPhoneCheckViewModel>();
            await NavigationService.RemoveBackStackAsync();
            IsBusy = false;
        }

        private void GenerateFormFields()
        {
            _form = new Form();

            _form[_formFieldCiviliteKey] = new FieldPicker(new List<string>() { Labels.Mr, Labels.Mrs })
            { Title = Labels.FormCivilite};

            _form[_formFieldLastNameKey] = new FieldEntry() {TextPlaceHolder = Labels.FormLastName, IsMandatory = true };
            _form[_formFieldLastName2Key] = new FieldEntry() { TextPlaceHolder = Labels.FormLastName2};
            _form[_formFieldFirstNameKey] = new FieldEntry() { TextPlaceHolder = Labels.FormFirstName, IsMandatory = true};
            // The date picker starts eighteen years before the current date. It is the only
            // non-entry field created with IsMandatory set.
            _form[_formFieldBirthdayKey] = new FieldDatePicker() { Title = Labels.FormBirthday, IsMandatory = true, SelectedDate = DateTime.Now.AddYears(-18)};
            _form[_formFieldPlaceBirthdayKey] = new FieldEntry() { TextPlaceHolder = Labels.PlaceBirthdayForm, IsMandatory = false };

            _form[_formFieldStreetKey] = new FieldEntry() { TextPlaceHolder = Labels.FormStreet, NotValidMessageError = Labels.FormStreetError, IsMandatory = true };
            _form[_formFieldApartmentKey] = new FieldEntry() { TextPlaceHolder = Labels.FormApartment };
            _form[_formFieldResidencyKey] = new FieldEntry() { TextPlaceHolder = Labels.FormResidency };
            _form[_formFieldBPKey] = new FieldEntry() { TextPlaceHolder = Labels.FormBP };
            _form[_formFieldZipCodeKey] = new FieldEntry() { TextPlaceHolder = Labels.FormZipCode, NotValidMessageError = Labels.FormZipCodeError, KeyboardFormat = Keyboard.Numeric, IsMandatory = true };
            _form[_formFieldVilleKey] = new FieldEntry() { TextPlaceHolder = Labels.FormCountry, NotValidMessageError = Labels.FormCountryError, IsMandatory = true };
            // The country picker starts with no choices; GetPays adds them after the form is
            // generated.
            _form[_formFieldPaysKey] = new FieldPicker() { Title = Labels.FormPays };

            _form[_formFieldHomePhoneNumberKey] = new FieldEntry() { TextPlaceHolder = Labels.FormHomePhoneNumber, NotValidMessageError = Labels.PhoneErrorForm, KeyboardFormat = Keyboard.Telephone };
            _form[_formFieldMobilePhoneNumberKey] = new FieldEntry() { TextPlaceHolder = Labels.FormMobilePhoneNumber, NotValidMessageError = Labels.PhoneErrorForm, KeyboardFormat = Keyboard.Telephone };
            _form[_formFieldWorkPhoneNumberKey] = new FieldEntry() { TextPlaceHolder = Labels.FormWorkPhoneNumber, NotValidMessageError = Labels.PhoneErrorForm, KeyboardFormat = Keyboard.Telephone };
            _form[_formFieldEmailKey] = new FieldEntry() { TextPlaceHolder = Labels.FormEmail, NotValidMessageError = Labels.FormEmailError, KeyboardFormat = Keyboard.Email, IsMandatory = true };

            _form[_formFieldWeightKey] = new FieldEntry() { TextPlaceHolder = Labels.FormWeight, NotValidMessageError = Labels.FormWeightError, KeyboardFormat = Keyboard.Numeric };
            _form[_formFieldSizeKey] = new FieldEntry() { TextPlaceHolder = Labels.FormSize, NotValidMessageError = Labels.FormSizeError, KeyboardFormat = Keyboard.Numeric };

            ((FieldEntry)_form[_formFieldHomePhoneNumberKey]).LinkedField.Add((FieldEntry)_form[_formFieldMobilePhoneNumberKey]);
            ((FieldEntry)_form[_formFieldHomePhoneNumberKey]).LinkedField.Add((FieldEntry)_form[_formFieldWorkPhoneNumberKey]);
            ((FieldEntry)_form[_formFieldMobilePhoneNumberKey]).LinkedField.Add((FieldEntry)_form[_formFieldHomePhoneNumberKey]);
            ((FieldEntry)_form[_formFieldMobilePhoneNumberKey]).LinkedField.Add((FieldEntry)_form[_formFieldWorkPhoneNumberKey]);
            ((FieldEntry)_form[_formFieldWorkPhoneNumberKey]).LinkedField.Add((FieldEntry)_form[_formFieldHomePhoneNumberKey]);
            ((FieldEntry)_form[_formFieldWorkPhoneNumberKey]).LinkedField.Add((FieldEntry)_form[_formFieldMobilePhoneNumberKey]);
        }

        /// <summary>
        /// Adds one choice per country returned by the profile service, using the country key as
        /// the choice key and its text as the label. The picker is reached by casting the stored
        /// field to FieldPicker.
        /// </summary>
        private async Task GetPays()
        {
            var countries = await _profileService.GetRefPays();  

            foreach (var country in countries)
            {
                ((FieldPicker)_form[_formFieldPaysKey]).AddChoice(country.Key, country.Text);                    
            }      
        }

        /// <summary>
        /// Copies field values into the given profile and returns the same instance. Dates and
        /// numbers go through Convert with the current UI culture. A weight of "72,5" becomes 72.5
        /// under a comma-decimal culture and a size of "180" becomes 180. A null value converts to
        /// 0, and non-numeric text throws FormatException.
        /// </summary>
        private async Task<Donneur> ApplyChanges(Donneur profile)
        {
            var selectedCountry = await GetSelectedPays();

            profile.SetCivilite(_form[_formFieldCiviliteKey].Value);
            profile.LastName = _form[_formFieldLastNameKey].Value;
            profile.NomMarital = _form[_formFieldLastName2Key].Value;
            profile.FirstName = _form[_formFieldFirstNameKey].Value;
            profile.BirthdayDate = Convert.ToDateTime(_form[_formFieldBirthdayKey].Value, System.Globalization.CultureInfo.CurrentUICulture.DateTimeFormat);
            profile.LieuNaissance = _form[_formFieldPlaceBirthdayKey].Value;
            profile.Rue = _form[_formFieldStreetKey].Value;
            profile.Etage = _form[_formFieldApartmentKey].Value;
            profile.Immeuble = _form[_formFieldResidencyKey].Value;
            profile.BP = _form[_formFieldBPKey].Value;
            profile.CP = _form[_formFieldZipCodeKey].Value;
            profile.Ville = _form[_formFieldVilleKey].Value;
            profile.Pays = selectedCountry.GuidPays;
            profile.PaysIso = selectedCountry.PaysIso;
            profile.PersonalPhoneNumber = _form[_formFieldHomePhoneNumberKey].Value;
            profile.MobilePhoneNumber = _form[_formFieldMobilePhoneNumberKey].Value;
            profile.ProfessionalPhoneNumber = _form[_formFieldWorkPhoneNumberKey].Value;
            profile.Email = _form[_formFieldEmailKey].Value;
            profile.Poids = Convert.ToDouble(_form[_formFieldWeightKey].Value, System.Globalization.CultureInfo.CurrentUICulture.NumberFormat);
            profile.Taille = Convert.ToInt32(_form[_formFieldSizeKey].Value, System.Globalization.CultureInfo.CurrentUICulture.NumberFormat);

            return profile;
        }

        /// <summary>
        /// Fetches the country list again and returns the first country whose Key equals the
        /// picker's current value, or null when none matches. A match requires the picker value to
        /// hold the key given to AddChoice rather than the display text.
        /// </summary>
        private async Task<Ref_Pays> GetSelectedPays()
        {
            string key = _form[_formFieldPaysKey].Value;
            var countries = await _profileService.GetRefPays();
            return countries.FirstOrDefault(c => c.Key == key);
        }
        #endregion
    }
}
