/*
 * Shows and edits the donor's profile as a keyed Form made of entry, picker and date fields. After
 * navigation, LoadData fetches the profile, then LoadForm builds new fields from the service's
 * Profile, fills the country picker, raises FormReadyInteraction and subscribes to field changes
 * so CanValidate and the button opacity are re-announced. The validation command checks the three
 * phone fields and the email. Only when a profile exists and every field is valid does it copy the
 * form into that profile, send it through UpdateDonneur, show a result popup and raise
 * ShowPreviousView. Fields are written and read through the private key constants.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Quasarel.AppDonneur.Core.Exceptions;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Resources;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.ViewModels.Core;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using Dorbetor.Prileno.Framework.Xamarin.ViewModels;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.ViewModels
{
    public class PersonalInformationViewModel : QuasarelViewModelBase
    {
        #region Fields

        /// <summary>
        /// Form indexer keys: GenerateFormFields stores each field under one of these, and Validate
        /// and ApplyChanges read it back under the same key.
        /// </summary>
        private const string _formFieldIdDonneurKey = "formFieldIdDonneurKey";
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
        private readonly INavigationService _navigationService;
        private readonly IDataValidatorService _validatorService;
        private readonly IProfileService _profileService;
        private readonly IPopupService _popupService;
        /// <summary>
        /// GenerateFormFields assigns this field directly, so it skips the Form setter and its
        /// change notification; LoadForm signals readiness through FormReadyInteraction instead.
        /// </summary>
        private Form _form;
        /// <summary>
        /// Created on first read of OnValidationCommand, so every later read returns the same
        /// Command instance.
        /// </summary>
        private Command _onValidationCommand;

        #endregion

        /// <summary>
        /// Raised with a null sender and null args after an update attempt, whether it succeeded or
        /// ended in an error popup.
        /// </summary>
        public event EventHandler ShowPreviousView;

        public PersonalInformationViewModel(INavigationService navigationService, IDataValidatorService validatorService,
            IProfileService profileService, IPopupService popupService, ILogProvider logProvider) : base(logProvider, navigationService)
        {
            _navigationService = navigationService;
            _validatorService = validatorService;
            _profileService = profileService;
            _popupService = popupService;
        }

        #region Props

        public Form Form
        {
            get { return _form; }
            set
            {
                _form = value;
                NotifyPropertyChanged(nameof(Form));
            }
        }

        public override string Title => Labels.PersonalInformationsTitle;

        /// <summary>
        /// Assigned from outside; LoadForm raises it after the country picker is filled, and the
        /// call is skipped when it is unset.
        /// </summary>
        public IInteraction FormReadyInteraction { get; set; }

        /// <summary>
        /// For example, while a mandatory field is empty CanValidate is false and the button is
        /// drawn at 0.6. The value is re-read only when change notifications for it are raised.
        /// </summary>
        public double ButtonValidateOpacity => CanValidate ? 1.0 : 0.6;

        /// <summary>
        /// False until a form exists. A field counts as missing when it is mandatory and its Value
        /// is null or empty. Read-only mandatory fields such as last and first name also count, so
        /// a profile that lacks them keeps this false.
        /// </summary>
        public bool CanValidate
        {
            get
            {
                var canValidate = false;
                if (_form != null)
                {
                    var emptyMandatoryFields = _form.Fields.Where(f => string.IsNullOrEmpty(f.Value) && f.IsMandatory);
                    canValidate = !emptyMandatoryFields.Any();
                }
                return canValidate;
            }
        }

        public Command OnValidationCommand => _onValidationCommand ?? (_onValidationCommand = new Command(async () => await Validate()));

        /// <summary>
        /// Rebuilds the form from the profile already held by the service without fetching it
        /// again, and returns a new Command on each read.
        /// </summary>
        public Command ReloadFormCommand => new Command(async () => { await LoadForm(); });

        #endregion

        #region Methods

        public override async Task InitializeAfterNavigationAsync()
        {
            await ProcessDataLoad(LoadData, true);
        }

        /// <summary>
        /// The profile has to be fetched first, because GenerateFormFields and GetPays both read
        /// _profileService.Profile.
        /// </summary>
        private async Task LoadData()
        {
            await _profileService.GetDonneurProfileAsync();
            await LoadForm();
        }

        private async Task LoadForm()
        {
            // The order is required: the fields must exist before GetPays fills the country
            // picker, and Form must be non-null before the change handler is attached.
            GenerateFormFields();
            await GetPays();
            FormReadyInteraction?.Raise();
            Form.OnFieldChanged += Form_OnFieldChanged;
            NotifyPropertyChanged(nameof(CanValidate));
            NotifyPropertyChanged(nameof(ButtonValidateOpacity));
        }

        /// <summary>
        /// Computes nothing itself; it only re-announces the two derived properties so bindings
        /// re-read them after any field edit.
        /// </summary>
        private void Form_OnFieldChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(nameof(CanValidate));
            NotifyPropertyChanged(nameof(ButtonValidateOpacity));
        }

        // validation des données
        private async Task Validate()
        {
            IsBusy = true;

            // Phone rule: at least one of the three numbers must be filled in. If all are empty,
            // all three are flagged with the same message. Otherwise only the first malformed
            // non-empty number, checked in home, mobile, work order, is flagged. For example, a
            // bad home number and a bad work number flag only home. This method never sets a phone
            // field back to valid.
            if (string.IsNullOrEmpty(_form[_formFieldHomePhoneNumberKey].Value) &&
                string.IsNullOrEmpty(_form[_formFieldMobilePhoneNumberKey].Value) &&
                string.IsNullOrEmpty(_form[_formFieldWorkPhoneNumberKey].Value))
            {
                _form[_formFieldHomePhoneNumberKey].NotValidMessageError = Labels.PhoneErrorForm;
                _form[_formFieldMobilePhoneNumberKey].NotValidMessageError = Labels.PhoneErrorForm;
                _form[_formFieldWorkPhoneNumberKey].NotValidMessageError = Labels.PhoneErrorForm;
                _form[_formFieldHomePhoneNumberKey].IsNotValid = true;
                _form[_formFieldMobilePhoneNumberKey].IsNotValid = true;
                _form[_formFieldWorkPhoneNumberKey].IsNotValid = true;
            }
            else if (!string.IsNullOrEmpty(_form[_formFieldHomePhoneNumberKey].Value) &&
                !_validatorService.IsPhoneNumber(_form[_formFieldHomePhoneNumberKey].Value))
            {
                _form[_formFieldHomePhoneNumberKey].NotValidMessageError = Labels.FormPhoneFormatError;
                _form[_formFieldHomePhoneNumberKey].IsNotValid = true;
            }
            else if (!string.IsNullOrEmpty(_form[_formFieldMobilePhoneNumberKey].Value) &&
                     !_validatorService.IsPhoneNumber(_form[_formFieldMobilePhoneNumberKey].Value))
            {
                _form[_formFieldMobilePhoneNumberKey].NotValidMessageError = Labels.FormPhoneFormatError;
                _form[_formFieldMobilePhoneNumberKey].IsNotValid = true;
            }
            else if (!string.IsNullOrEmpty(_form[_formFieldWorkPhoneNumberKey].Value) &&
                     !_validatorService.IsPhoneNumber(_form[_formFieldWorkPhoneNumberKey].Value))
            {
                _form[_formFieldWorkPhoneNumberKey].NotValidMessageError = Labels.FormPhoneFormatError;
                _form[_formFieldWorkPhoneNumberKey].IsNotValid = true;
            }

            // Unlike the phones, the email flag is recomputed on every validation, so it can
            // return to valid. Whether an empty email fails depends on IsEmail.
            _form[_formFieldEmailKey].IsNotValid = !_validatorService.IsEmail(_form[_formFieldEmailKey].Value);

            // Nothing is sent unless a profile was loaded and AllFieldsValide passes. Otherwise
            // only the Form notification below runs, so the error flags set above can be
            // displayed.
            var profile = _profileService.Profile;
            if (profile != null && _form.AllFieldsValide())
            {
                // ApplyChanges writes the edits into the profile object before the server call,
                // and it runs outside the try block below.
                profile = await ApplyChanges(profile);
                try
                {
                    await _profileService.UpdateDonneur(profile);
                    await _popupService.ShowPopup(Labels.Success, Labels.ProfilMiseAJour, null, Labels.OK, TextAlignment.Center);
                }
                catch (ApiException apiEx)
                {
                    Logger.Log(Dorbetor.Prileno.Framework.Xamarin.Models.LogLevel.Error, null, apiEx);
                    if (apiEx.StatusCode == HttpStatusCode.BadRequest)
                    {
                        await _popupService.ShowPopup(Labels.Error, apiEx.Content, null, Labels.OK, TextAlignment.Center);
                    }
                    else
                    {
                        await _popupService.ShowPopup(Labels.Error, Labels.UpdateUserInfoError, null, Labels.OK, TextAlignment.Center);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log(Dorbetor.Prileno.Framework.Xamarin.Models.LogLevel.Error, null, ex);
                    await _popupService.ShowPopup(Labels.Error, Labels.UpdateUserInfoError, null, Labels.OK, TextAlignment.Center);
                }

                // Reached after the success popup and after either error popup, so the view is
                // left even when the update failed.
                ShowPreviousView?.Invoke(null, null);
            }

            // Lets bound views re-read the form and pick up the IsNotValid flags and messages
            // changed above.
            NotifyPropertyChanged(nameof(Form));
            IsBusy = false;
        }

        // génère tous les champs du formulaire avec les informations du donneur
        private void GenerateFormFields()
        {
            // Profile may be null. In that case every entry starts empty, the birthday defaults to
            // the current date and no civility index is set.
            var profile = _profileService.Profile;

            _form = new Form();

            // The identifier, names, birthday and birthplace are built with IsEditable false.
            // Address, contact, weight and size fields keep the default editability.
            _form[_formFieldIdDonneurKey] = new FieldEntry()
            {
                TextPlaceHolder = Labels.IdDonneur,
                IsEditable = false,
                Value = profile?.IdentifiantMDD
            };

            // The choices are listed in Mr, Mrs, Other order, which matches the 0, 1, 2 index
            // chosen at the end of this method.
            _form[_formFieldCiviliteKey] = new FieldPicker(new System.Collections.Generic.List<string>() { Labels.Mr, Labels.Mrs, Labels.Other })
            {
                Title = Labels.FormCivilite
            };

            _form[_formFieldLastNameKey] = new FieldEntry()
            {
                Title = Labels.FormLastNameTitle,
                TextPlaceHolder = Labels.FormLastName,
                IsEditable = false,
                Value = profile?.LastName,
                IsMandatory = true
            };

            _form[_formFieldLastName2Key] = new FieldEntry()
            {
                Title = Labels.FormLastName2Title,
                TextPlaceHolder = Labels.FormLastName2,
                IsEditable = false,
                Value = profile?.NomMarital
            };

            _form[_formFieldFirstNameKey] = new FieldEntry()
            {
                Title = Labels.FormFirstNameTitle,
                TextPlaceHolder = Labels.FormFirstName,
                IsEditable = false,
                Value = profile?.FirstName,
                IsMandatory = true
            };

            _form[_formFieldBirthdayKey] = new FieldDatePicker()
            {
                Title = Labels.FormBirthdayTitle,
                IsEditable = false,
                SelectedDate = profile?.BirthdayDate ?? DateTime.Now,
                IsMandatory = true
            };

            _form[_formFieldPlaceBirthdayKey] = new FieldEntry()
            {
                Title = Labels.PlaceBirthdayForm,
                TextPlaceHolder = Labels.PlaceBirthdayForm,
                IsEditable = false,
                Value = profile?.LieuNaissance,
                IsMandatory = false
            };

            _form[_formFieldStreetKey] = new FieldEntry()
            {
                Title = Labels.FormStreetTitle,
                TextPlaceHolder = Labels.FormStreet,
                NotValidMessageError = Labels.FormStreetError,
                Value = profile?.Rue,
                IsMandatory = true
            };

            _form[_formFieldApartmentKey] = new FieldEntry()
            {
                Title = Labels.FormApartmentTitle,
                TextPlaceHolder = Labels.FormApartment,
                Value = profile?.Etage
            };

            _form[_formFieldResidencyKey] = new FieldEntry()
            {
                Title = Labels.FormResidencyTitle,
                TextPlaceHolder = Labels.FormResidency,
                Value = profile?.Immeuble
            };

            _form[_formFieldBPKey] = new FieldEntry()
            {
                Title = Labels.FormBPTitle,
                TextPlaceHolder = Labels.FormBP,
                Value = profile?.BP
            };

            _form[_formFieldZipCodeKey] = new FieldEntry()
            {
                Title = Labels.FormZipCodeTitle,
                TextPlaceHolder = Labels.FormZipCode,
                NotValidMessageError = Labels.FormZipCodeError,
                KeyboardFormat = Keyboard.Numeric,
                Value = profile?.CP,
                IsMandatory = true
            };

            _form[_formFieldVilleKey] = new FieldEntry()
            {
                Title = Labels.FormCountryTitle,
                TextPlaceHolder = Labels.FormCountry,
                NotValidMessageError = Labels.FormCountryError,
                Value = profile?.Ville,
                IsMandatory = true
            };

            // Starts with no choices; GetPays adds them and then selects the profile's country.
            _form[_formFieldPaysKey] = new FieldPicker()
            {
                Title = Labels.FormPays
            };

            // Each phone field uses the at-least-one-phone message as both its hint and its
            // initial error. Validate replaces it with the format message when a number is
            // malformed.
            _form[_formFieldHomePhoneNumberKey] = new FieldEntry()
            {
                Title = Labels.FormHomePhoneNumberTitle,
                TextPlaceHolder = Labels.FormHomePhoneNumber,
                NotValidMessageError = Labels.PhoneErrorForm,
                KeyboardFormat = Keyboard.Telephone,
                Value = profile?.PersonalPhoneNumber,
                Hint = Labels.PhoneErrorForm
            };

            _form[_formFieldMobilePhoneNumberKey] = new FieldEntry()
            {
                Title = Labels.FormMobilePhoneNumberTitle,
                TextPlaceHolder = Labels.FormMobilePhoneNumber,
                NotValidMessageError = Labels.PhoneErrorForm,
                KeyboardFormat = Keyboard.Telephone,
                Value = profile?.MobilePhoneNumber,
                Hint = Labels.PhoneErrorForm
            };

            _form[_formFieldWorkPhoneNumberKey] = new FieldEntry()
            {
                Title = Labels.FormWorkPhoneNumberTitle,
                TextPlaceHolder = Labels.FormWorkPhoneNumber,
                NotValidMessageError = Labels.PhoneErrorForm,
                KeyboardFormat = Keyboard.Telephone,
                Value = profile?.ProfessionalPhoneNumber,
                Hint = Labels.PhoneErrorForm
            };

            _form[_formFieldEmailKey] = new FieldEntry()
            {
                Title = Labels.FormEmailTitle,
                TextPlaceHolder = Labels.FormEmail,
                NotValidMessageError = Labels.FormEmailError,
                KeyboardFormat = Keyboard.Email,
                Value = profile?.Email,
                IsMandatory = true
            };

            // Weight is formatted with the current UI culture. For example, 72.5 becomes "72,5"
            // under a culture that uses a comma as the decimal separator. ApplyChanges parses it
            // back with the same culture, so the round trip matches.
            _form[_formFieldWeightKey] = new FieldEntry()
            {
                Title = Labels.FormWeightTitle,
                TextPlaceHolder = Labels.FormWeight,
                NotValidMessageError = Labels.FormWeightError,
                KeyboardFormat = Keyboard.Numeric,
                Value = profile?.Poids.ToString(System.Globalization.CultureInfo.CurrentUICulture.NumberFormat)
            };

            // Size is formatted the same way, but ApplyChanges parses it back as an integer.
            _form[_formFieldSizeKey] = new FieldEntry()
            {
                Title = Labels.FormSizeTitle,
                TextPlaceHolder = Labels.FormSize,
                NotValidMessageError = Labels.FormSizeError,
                KeyboardFormat = Keyboard.Numeric,
                Value = profile?.Taille.ToString(System.Globalization.CultureInfo.CurrentUICulture.NumberFormat)
            };

            ((FieldEntry)_form[_formFieldHomePhoneNumberKey]).LinkedField.Add((FieldEntry)_form[_formFieldMobilePhoneNumberKey]);
            ((FieldEntry)_form[_formFieldHomePhoneNumberKey]).LinkedField.Add((FieldEntry)_form[_formFieldWorkPhoneNumberKey]);

            ((FieldEntry)_form[_formFieldMobilePhoneNumberKey]).LinkedField.Add((FieldEntry)_form[_formFieldHomePhoneNumberKey]);
            ((FieldEntry)_form[_formFieldMobilePhoneNumberKey]).LinkedField.Add((FieldEntry)_form[_formFieldWorkPhoneNumberKey]);

            ((FieldEntry)_form[_formFieldWorkPhoneNumberKey]).LinkedField.Add((FieldEntry)_form[_formFieldHomePhoneNumberKey]);
            ((FieldEntry)_form[_formFieldWorkPhoneNumberKey]).LinkedField.Add((FieldEntry)_form[_formFieldMobilePhoneNumberKey]);

            // The civility is compared with the localized Mr and Mrs labels; any other value
            // selects index 2, Other.
            if (profile != null)
                ((FieldPicker)_form[_formFieldCiviliteKey]).SelectedIndex = (profile.GetCivilite().Equals(Labels.Mr)) ? 0 : (profile.GetCivilite().Equals(Labels.Mrs)) ? 1 : 2;
        }

        // Récupère la liste des pays et ajoute les champs au formulaire
        private async Task GetPays()
        {
            // Choices are added in the order GetRefPays returns them, each one keyed by its Key.
            var countries = await _profileService.GetRefPays();
            foreach (var country in countries)
            {
                ((FieldPicker)_form[_formFieldPaysKey]).AddChoice(country.Key, country.Text);
            }

            var profile = _profileService.Profile;
            // The Pays Guid is preferred as the key. When it is null or Guid.Empty, the ISO code
            // is used instead. For example, Pays = Guid.Empty with PaysIso "FR" selects the key
            // "FR". If the resulting key is empty, nothing is selected.
            if (profile != null && (profile.Pays != null || !string.IsNullOrEmpty(profile.PaysIso)))
            {
                string keyToSelect = profile.Pays == null
                    || profile.Pays == Guid.Empty
                    ? profile.PaysIso
                    : profile.Pays.ToString();

                if (!string.IsNullOrEmpty(keyToSelect))
                {
                    ((FieldPicker)_form[_formFieldPaysKey]).SelectChoiceFromKey(keyToSelect);
                }
            }
        }

        // Applique les modifications apportées par l'utilisateur à l'instance courante du donneur
        private async Task<Donneur> ApplyChanges(Donneur profile)
        {
            // The country list is fetched again here so the picker's selected key can be mapped
            // back to its full Ref_Pays record.
            var selectedCountry = await GetSelectedPays();

            // Read-only fields such as the names and birthplace are copied back as well, so they
            // keep the values they were loaded with.
            profile.SetCivilite(_form[_formFieldCiviliteKey].Value);
            profile.LastName = _form[_formFieldLastNameKey].Value;
            profile.NomMarital = _form[_formFieldLastName2Key].Value;
            profile.FirstName = _form[_formFieldFirstNameKey].Value;
            // The birthday text is parsed with the current UI culture's date format; text that
            // does not parse throws here.
            profile.BirthdayDate = Convert.ToDateTime(_form[_formFieldBirthdayKey].Value, System.Globalization.CultureInfo.CurrentUICulture.DateTimeFormat);
            profile.LieuNaissance = _form[_formFieldPlaceBirthdayKey].Value;
            profile.Rue = _form[_formFieldStreetKey].Value;
            profile.Etage = _form[_formFieldApartmentKey].Value;
            profile.Immeuble = _form[_formFieldResidencyKey].Value;
            profile.BP = _form[_formFieldBPKey].Value;
            profile.CP = _form[_formFieldZipCodeKey].Value;
            profile.Ville = _form[_formFieldVilleKey].Value;
            // If no country is selected, the lookup returns null and the stored country is kept.
            if (selectedCountry != null)
            {
                profile.Pays = selectedCountry.GuidPays;
                profile.PaysIso = selectedCountry.PaysIso;
            }
            profile.PersonalPhoneNumber = _form[_formFieldHomePhoneNumberKey].Value;
            profile.MobilePhoneNumber = _form[_formFieldMobilePhoneNumberKey].Value;
            profile.ProfessionalPhoneNumber = _form[_formFieldWorkPhoneNumberKey].Value;
            profile.Email = _form[_formFieldEmailKey].Value;
            // An empty weight or size is saved as 0. Non-empty text is parsed with the current UI
            // culture, matching how GenerateFormFields formatted it.
            profile.Poids = string.IsNullOrEmpty(_form[_formFieldWeightKey].Value) ? 0 : Convert.ToDouble(_form[_formFieldWeightKey].Value, CultureInfo.CurrentUICulture.NumberFormat);
            profile.Taille = string.IsNullOrEmpty(_form[_formFieldSizeKey].Value) ? 0 : Convert.ToInt32(_form[_formFieldSizeKey].Value, CultureInfo.CurrentUICulture.NumberFormat);

            return profile;
        }

        // récupère le pays sélectionné parmi la liste des pays
        private async Task<Ref_Pays> GetSelectedPays()
        {
            // Keys are compared with ==, so the match is exact and case-sensitive; no selection or
            // an unknown key yields null.
            string key = _form[_formFieldPaysKey].Value;
            var countries = await _profileService.GetRefPays();
            return countries.FirstOrDefault(c => c.Key == key);
        }

        /// <summary>
        /// Nothing is prepared before navigation; all loading happens in
        /// InitializeAfterNavigationAsync.
        /// </summary>
        public override Task InitializeBeforeNavigationAsync()
        {
            return Task.CompletedTask;
        }

        #endregion
    }
}
