/*
 * Collects a donation pledge through a form that is prefilled from the connected donor's profile
 * and completed with the country list. LoadForm runs after each navigation and on reload. It
 * builds the fields, fills the countries, raises FormReadyInteraction so the view draws the form,
 * and hooks field changes so CanValidate and the button opacity are recomputed. Validate checks
 * formats and, only when the form reports every field valid, builds a Promesse from the field
 * values and the navigation parameter and sends it. Load failures show the reload panel, send
 * failures an error popup, and success raises ShowPreviousView.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Dorbetor.Prileno.Framework.Xamarin.Models;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using Dorbetor.Prileno.Framework.Xamarin.ViewModels;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Models.Parameters;
using Quasarel.AppDonneur.Core.Resources;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.ViewModels.Core;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.ViewModels
{
    /// <summary>
    /// Donation pledge form, sent with CreatePromesse for the place (and collect) of the parameter.
    /// The field order is the one the view relies on: field 19 is the switch that shows fields 20
    /// to 22 (the donation types).
    /// </summary>
    public class PledgeViewModel : QuasarelViewModelBase<PledgeViewModelParameter>
    {
        #region Fields
        /// <summary>
        /// Keys of the form's fields; each is written in GenerateFormFields and read back by the
        /// same key in Validate, GetPromesse and GetPays, so a renamed key must change in every
        /// place.
        /// </summary>
        private const string _formFieldCiviliteKey = "formFieldCiviliteKey";
        private const string _formFieldLastNameKey = "formFieldLastNameKey";
        private const string _formFieldLastName2Key = "formFieldLastName2Key";
        private const string _formFieldFirstNameKey = "formFieldFirstNameKey";
        private const string _formFieldBirthdayKey = "formFieldBirthdayKey";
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
        private const string _formFieldDepartementKey = "formFieldDepartementKey";
        private const string _formFieldDejaDonneurKey = "formFieldDejaDonneurKey";
        private const string _formFieldDernierDonKey = "formFieldDernierDonKey";
        private const string _formFieldTypeDonKey = "formFieldTypeDonKey";
        private const string _formFieldTypeDonSangKey = "formFieldTypeDonSangKey";
        private const string _formFieldTypeDonPlasmaKey = "formFieldTypeDonPlasmaKey";
        private const string _formFieldTypeDonPlaquettesKey = "formFieldTypeDonPlaquettesKey";
        /// <summary>
        /// Keys of the two title choices; GetPromesse turns the chosen key into Civilite with
        /// int.Parse, so these must stay numeric text.
        /// </summary>
        private const string _civiliteMrCode = "100000000";
        private const string _civiliteMrsCode = "100000001";

        private readonly IDataValidatorService _validatorService;
        private readonly IProfileService _profileService;
        private readonly IPopupService _popupService;
        /// <summary>
        /// Replaced by a new instance on every LoadForm; the field-changed handler is attached to
        /// that new instance.
        /// </summary>
        private Form _form;
        private bool _isDataAvailable;
        private bool _isDataError;
        private Command _onValidationCommand;
        #endregion

        /// <summary>
        /// Raised with a null sender and null args, and only after a pledge was sent and the
        /// success popup call returned.
        /// </summary>
        public event EventHandler ShowPreviousView;

        public PledgeViewModel(INavigationService navigationService, IDataValidatorService validatorService,
            IProfileService profileService, IPopupService popupService, ILogProvider logProvider) : base(logProvider, navigationService)
        {
            _validatorService = validatorService;
            _profileService = profileService;
            _popupService = popupService;
        }

        #region Props
        public override string Title => "Promesse de don";

        public override string AnalyticsViewName => "Promesse de don";

        /// <summary>
        /// Raised by LoadForm once the fields and the countries are in place, so the view draws a
        /// complete form.
        /// </summary>
        public IInteraction FormReadyInteraction { get; set; }

        /// <summary>
        /// The setter notifies even when the same form is set again, unlike the SetProperty-based
        /// properties below.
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

        /// <summary>
        /// True only after a load succeeds; LoadForm clears it first, so the form and the reload
        /// panel are not shown together.
        /// </summary>
        public bool IsDataAvailable
        {
            get => _isDataAvailable;
            set => SetProperty(ref _isDataAvailable, value);
        }

        /// <summary>
        /// Set when a load throws; ReloadFormCommand clears it again through LoadForm.
        /// </summary>
        public bool IsDataError
        {
            get => _isDataError;
            set => SetProperty(ref _isDataError, value);
        }

        /// <summary>
        /// True once the form exists and no mandatory field is empty.
        /// </summary>
        public bool CanValidate => _form != null && !_form.Fields.Any(f => string.IsNullOrEmpty(f.Value) && f.IsMandatory);

        /// <summary>
        /// The button is only dimmed while a mandatory field is empty; Validate itself refuses to
        /// run in that state.
        /// </summary>
        public double ButtonValidateOpacity => CanValidate ? 1 : 0.6;

        /// <summary>
        /// Created once and cached, whereas ReloadFormCommand builds a new command on each read.
        /// </summary>
        public Command OnValidationCommand => _onValidationCommand ?? (_onValidationCommand = new Command(async () => await Validate()));

        public Command ReloadFormCommand => new Command(async () => await LoadForm());
        #endregion

        #region Methods
        /// <summary>
        /// Each navigation to the screen builds a fresh form, so values typed earlier are not kept.
        /// </summary>
        public override async Task InitializeAfterNavigationAsync()
        {
            await LoadForm();
        }

        public override Task InitializeBeforeNavigationAsync()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Builds a new form (prefilled from the connected donor), fills the countries, then tells
        /// the view to draw it; a failure shows the reload panel.
        /// </summary>
        private async Task LoadForm()
        {
            // Flags are reset first so a reload starts from the busy state with neither the form
            // nor the error panel shown.
            IsBusy = true;
            IsDataError = false;
            IsDataAvailable = false;
            try
            {
                // Must run before GetPays, which adds the countries to the picker of the form
                // built here.
                GenerateFormFields();
                await GetPays();
                FormReadyInteraction?.Raise();
                // Hooked after the fields exist so each edit recomputes CanValidate and the button
                // opacity.
                _form.OnFieldChanged += Form_OnFieldChanged;
                // Notified at once because prefilled profile values may already satisfy every
                // mandatory field.
                NotifyPropertyChanged(nameof(CanValidate));
                NotifyPropertyChanged(nameof(ButtonValidateOpacity));
                IsDataAvailable = true;
            }
            catch (Exception e)
            {
                // Any failure while building the form or loading countries ends here; IsBusy is
                // reset afterwards in both outcomes.
                Logger.Log(LogLevel.Error, null, e);
                IsDataError = true;
            }
            IsBusy = false;
        }

        private void Form_OnFieldChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(nameof(CanValidate));
            NotifyPropertyChanged(nameof(ButtonValidateOpacity));
        }

        private async Task Validate()
        {
            // The command can still be tapped while the button is dimmed, so the mandatory check
            // is repeated here.
            if (!CanValidate)
            {
                return;
            }
            IsBusy = true;

            // Only last name, first name, zip code and email get a format check; the other fields
            // are only required to be non-empty when mandatory.
            _form[_formFieldLastNameKey].IsNotValid = !_validatorService.IsText(_form[_formFieldLastNameKey].Value);
            _form[_formFieldFirstNameKey].IsNotValid = !_validatorService.IsText(_form[_formFieldFirstNameKey].Value);
            _form[_formFieldZipCodeKey].IsNotValid = !_validatorService.IsZipCode(_form[_formFieldZipCodeKey].Value);
            _form[_formFieldEmailKey].IsNotValid = !_validatorService.IsEmail(_form[_formFieldEmailKey].Value);
            // Phone numbers are optional: an empty one passes, a filled one must be a French
            // number, e.g. "06 12 34 56 78" passes once spaces, dots and hyphens are removed.
            foreach (var phoneKey in new[] { _formFieldHomePhoneNumberKey, _formFieldMobilePhoneNumberKey, _formFieldWorkPhoneNumberKey })
            {
                var phone = _form[phoneKey].Value;
                _form[phoneKey].IsNotValid = !string.IsNullOrEmpty(phone) && !_validatorService.IsPhoneNumber(phone);
            }

            // When the form reports an invalid field nothing is sent, and the flags set above stay
            // on the fields for the view to show.
            if (_form.AllFieldsValide())
            {
                try
                {
                    // GetPromesse is awaited first because it reads the country list again to find
                    // the country's id.
                    await _profileService.CreatePromesse(await GetPromesse());
                    await _popupService.ShowPopup(Labels.Success, Labels.SuccessRequestMessage, null, Labels.OK);
                    ShowPreviousView?.Invoke(null, null);
                }
                catch (Exception ex)
                {
                    // A failed send is logged and shown as an error popup; the form stays as typed
                    // so it can be sent again.
                    Logger.Log(LogLevel.Error, null, ex);
                    await _popupService.ShowPopup(Labels.Error, Labels.ErrorMessage, null, Labels.OK);
                }
            }

            // Notified in every outcome so the view redraws the validity flags set above.
            NotifyPropertyChanged(nameof(Form));
            IsBusy = false;
        }

        /// <summary>
        /// Age is computed from the year difference and lowered by one when the birthday is still
        /// to come this year. Civilite is parsed with int.Parse, which needs the mandatory title
        /// chosen. DernierDon is kept only when the already-donor switch is on, and the three types
        /// only when the type switch is on. GuidDonneur is null when no donor is connected, else
        /// the parsed Duid, else the profile's GuidDonneur. Place codes and collect id come from
        /// the parameter and are null when it has none.
        /// </summary>
        private async Task<Promesse> GetPromesse()
        {
            // E.g. born 15/06/2000, today 10/03/2026: age starts at 26, today minus 26 years is
            // 10/03/2000, the birthday is later, so age becomes 25.
            var birthday = ((FieldDatePicker)_form[_formFieldBirthdayKey]).SelectedDate.Date;
            var age = DateTime.Today.Year - birthday.Year;
            if (birthday > DateTime.Today.AddYears(-age))
            {
                age--;
            }
            // Pays ends up null when no country is chosen or the chosen key is not in the list.
            var country = (await _profileService.GetRefPays()).FirstOrDefault(c => c.Key == _form[_formFieldPaysKey].Value);
            // The donation types count only when the donor chose to give them.
            var typeDon = ((FieldSwitch)_form[_formFieldTypeDonKey]).IsToggled;
            var isDonor = ((FieldSwitch)_form[_formFieldDejaDonneurKey]).IsToggled;

            return new Promesse
            {
                Civilite = int.Parse(_form[_formFieldCiviliteKey].Value),
                Nom = _form[_formFieldLastNameKey].Value,
                NomUsage = _form[_formFieldLastName2Key].Value,
                Prenom = _form[_formFieldFirstNameKey].Value,
                DateNaissance = birthday,
                Age = age,
                Rue = _form[_formFieldStreetKey].Value,
                Etage = _form[_formFieldApartmentKey].Value,
                Immeuble = _form[_formFieldResidencyKey].Value,
                BP = _form[_formFieldBPKey].Value,
                CP = _form[_formFieldZipCodeKey].Value,
                Ville = _form[_formFieldVilleKey].Value,
                Pays = country?.GuidPays,
                TelDom = _form[_formFieldHomePhoneNumberKey].Value,
                TelMob = _form[_formFieldMobilePhoneNumberKey].Value,
                TelPro = _form[_formFieldWorkPhoneNumberKey].Value,
                Email = _form[_formFieldEmailKey].Value,
                Departement = _form[_formFieldDepartementKey].Value,
                DejaDonneur = isDonor,
                DernierDon = isDonor ? _form[_formFieldDernierDonKey].Value : null,
                TypeDonSang = typeDon && ((FieldSwitch)_form[_formFieldTypeDonSangKey]).IsToggled,
                TypeDonPlasma = typeDon && ((FieldSwitch)_form[_formFieldTypeDonPlasmaKey]).IsToggled,
                TypeDonPlaquettes = typeDon && ((FieldSwitch)_form[_formFieldTypeDonPlaquettesKey]).IsToggled,
                // The donor API v4 fills Duid, the older ones GuidDonneur.
                GuidDonneur = !_profileService.IsConnected ? (Guid?)null : Guid.TryParse(_profileService.Profile.Duid, out var duid) ? duid : _profileService.Profile.GuidDonneur,
                LpCode = Parameter?.Place?.LpCode,
                GroupCode = Parameter?.Place?.GroupCode,
                IdCollecte = (int?)Parameter?.Collect?.Id
            };
        }

        /// <summary>
        /// Adds the fields in the order the view expects (23 fields, 19 being the donation-type
        /// switch).
        /// </summary>
        private void GenerateFormFields()
        {
            // Without a connected donor every prefill below is null and the fields start empty.
            var profile = _profileService.IsConnected ? _profileService.Profile : null;
            _form = new Form();

            // Kept in a local so the donor's title can be selected once every field has been
            // added.
            var civilite = new FieldPicker { Title = Labels.FormCivilite, IsMandatory = true };
            civilite.AddChoice(_civiliteMrCode, Labels.Mr);
            civilite.AddChoice(_civiliteMrsCode, Labels.Mrs);
            _form[_formFieldCiviliteKey] = civilite;
            _form[_formFieldLastNameKey] = new FieldEntry { Title = Labels.FormLastNameTitle, TextPlaceHolder = Labels.FormLastName, NotValidMessageError = Labels.FormLastNameError, Value = profile?.LastName, IsMandatory = true };
            _form[_formFieldLastName2Key] = new FieldEntry { Title = Labels.FormLastName2Title, TextPlaceHolder = Labels.FormLastName2, Value = profile?.NomMarital };
            _form[_formFieldFirstNameKey] = new FieldEntry { Title = Labels.FormFirstNameTitle, TextPlaceHolder = Labels.FormFirstName, NotValidMessageError = Labels.FormFirstNameError, Value = profile?.FirstName, IsMandatory = true };
            // Without a profile birthday the picker starts eighteen years before now.
            _form[_formFieldBirthdayKey] = new FieldDatePicker { Title = Labels.FormBirthdayTitle, SelectedDate = profile?.BirthdayDate ?? DateTime.Now.AddYears(-18), IsMandatory = true };
            _form[_formFieldStreetKey] = new FieldEntry { Title = Labels.FormStreetTitle, TextPlaceHolder = Labels.FormStreet, NotValidMessageError = Labels.FormStreetError, Value = profile?.Rue, IsMandatory = true };
            _form[_formFieldApartmentKey] = new FieldEntry { Title = Labels.FormApartmentTitle, TextPlaceHolder = Labels.FormApartment, Value = profile?.Etage };
            _form[_formFieldResidencyKey] = new FieldEntry { Title = Labels.FormResidencyTitle, TextPlaceHolder = Labels.FormResidency, Value = profile?.Immeuble };
            _form[_formFieldBPKey] = new FieldEntry { Title = Labels.FormBPTitle, TextPlaceHolder = Labels.FormBP, Value = profile?.BP };
            _form[_formFieldZipCodeKey] = new FieldEntry { Title = Labels.FormZipCodeTitle, TextPlaceHolder = Labels.FormZipCode, NotValidMessageError = Labels.FormZipCodeError, KeyboardFormat = Keyboard.Numeric, Value = profile?.CP, IsMandatory = true };
            _form[_formFieldVilleKey] = new FieldEntry { Title = Labels.FormCountryTitle, TextPlaceHolder = Labels.FormCountry, NotValidMessageError = Labels.FormCountryError, Value = profile?.Ville, IsMandatory = true };
            // Not mandatory and empty here; GetPays adds its choices after the form is built.
            _form[_formFieldPaysKey] = new FieldPicker { Title = Labels.FormPays };
            _form[_formFieldHomePhoneNumberKey] = new FieldEntry { Title = Labels.FormHomePhoneNumberTitle, TextPlaceHolder = Labels.FormHomePhoneNumber, NotValidMessageError = Labels.FormPhoneFormatError, KeyboardFormat = Keyboard.Telephone, Value = profile?.PersonalPhoneNumber };
            _form[_formFieldMobilePhoneNumberKey] = new FieldEntry { Title = Labels.FormMobilePhoneNumberTitle, TextPlaceHolder = Labels.FormMobilePhoneNumber, NotValidMessageError = Labels.FormPhoneFormatError, KeyboardFormat = Keyboard.Telephone, Value = profile?.MobilePhoneNumber };
            _form[_formFieldWorkPhoneNumberKey] = new FieldEntry { Title = Labels.FormWorkPhoneNumberTitle, TextPlaceHolder = Labels.FormWorkPhoneNumber, NotValidMessageError = Labels.FormPhoneFormatError, KeyboardFormat = Keyboard.Telephone, Value = profile?.ProfessionalPhoneNumber };
            _form[_formFieldEmailKey] = new FieldEntry { Title = Labels.FormEmailTitle, TextPlaceHolder = Labels.FormEmail, NotValidMessageError = Labels.FormEmailError, KeyboardFormat = Keyboard.Email, Value = profile?.Email, IsMandatory = true };
            _form[_formFieldDepartementKey] = new FieldEntry { Title = "Département", TextPlaceHolder = "Département", KeyboardFormat = Keyboard.Numeric };
            // Decides whether the last donation date typed below is sent at all.
            _form[_formFieldDejaDonneurKey] = new FieldSwitch { Title = "J'ai déjà donné mon sang" };
            // Free text sent as typed; no date format check is made on it in Validate.
            _form[_formFieldDernierDonKey] = new FieldEntry { Title = "Date de mon dernier don", TextPlaceHolder = "jj/mm/aaaa" };
            // Decides whether the three type switches below are sent; when off, all three are sent
            // as false.
            _form[_formFieldTypeDonKey] = new FieldSwitch { Title = "Je choisis le type de don" };
            _form[_formFieldTypeDonSangKey] = new FieldSwitch { Title = Labels.Sang };
            _form[_formFieldTypeDonPlasmaKey] = new FieldSwitch { Title = Labels.Plasma };
            _form[_formFieldTypeDonPlaquettesKey] = new FieldSwitch { Title = Labels.Plaquette };

            // Selection is made by key, so the profile's value must match one of the two title
            // keys to show as chosen.
            if (profile != null)
            {
                civilite.SelectChoiceFromKey(profile.Civilite);
            }
        }

        private async Task GetPays()
        {
            // Each country's Key becomes the picker key; GetPromesse later matches the chosen key
            // against a fresh copy of this list.
            var countries = await _profileService.GetRefPays();
            foreach (var country in countries)
            {
                ((FieldPicker)_form[_formFieldPaysKey]).AddChoice(country.Key, country.Text);
            }
            // As on the personal information form: the country id when set, else the ISO code.
            var profile = _profileService.IsConnected ? _profileService.Profile : null;
            // The country id is used when it is set and not Guid.Empty, else the ISO code; e.g. an
            // empty id selects by PaysIso, and with no donor the key is null and nothing is
            // selected.
            var key = profile?.Pays == null || profile.Pays == Guid.Empty ? profile?.PaysIso : profile.Pays.ToString();
            if (!string.IsNullOrEmpty(key))
            {
                ((FieldPicker)_form[_formFieldPaysKey]).SelectChoiceFromKey(key);
            }
        }
        #endregion
    }
}
