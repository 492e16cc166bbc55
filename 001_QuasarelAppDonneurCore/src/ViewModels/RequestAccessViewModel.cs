/*
 * Runs the first-connection sign-up page: it builds an eight-field form, allows validation once
 * every mandatory field has a value, checks each field and submits a CreateDonneurInput to the
 * profile service. InitializeAfterNavigationAsync calls GenerateForm, which fixes the field order
 * that Validate later reads by index. GenerateForm also raises FormReadyInteraction and subscribes
 * to field changes, so CanValidate and ButtonValidateOpacity are re-notified. OnValidationCommand
 * runs Validate through ProcessDataLoad. The creation status decides which popup appears, and only
 * a successful creation raises ShowPreviousView.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.ViewModels.Core;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using Dorbetor.Prileno.Framework.Xamarin.ViewModels;
using Xamarin.Forms;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.Resources;

namespace Quasarel.AppDonneur.Core.ViewModels
{
    public class RequestAccessViewModel : QuasarelViewModelBase
    {

        #region Services
        private readonly INavigationService _navigationService;
        private readonly IProfileService _profileService;
        private readonly IDataValidatorService _validatorService;
        private readonly IPopupService _popupService;
        #endregion
        #region Fields
        /// <summary>
        /// Built by GenerateForm. Until InitializeAfterNavigationAsync runs it is null, and
        /// CanValidate stays false.
        /// </summary>
        private Form _form;
        #endregion
        #region Constructors
        public RequestAccessViewModel(INavigationService navigationService, IDataValidatorService validatorService, IPopupService popupService,
            IProfileService profileService, ILogProvider logProvider)
            : base(logProvider, navigationService)
        {
            this._navigationService = navigationService;
            this._validatorService = validatorService;
            this._popupService = popupService;
            this._profileService = profileService;
        }
        #endregion
        #region Properties
        public override bool IsProfileVisible => false;
        public override bool IsProfileActiveVisible => true;

        public override string AnalyticsViewName => "Première connexion";

        /// <summary>
        /// The setter notifies even when the same instance is assigned again. GenerateForm assigns
        /// the field directly and bypasses this setter.
        /// </summary>
        public Form Form { get => _form; set { _form = value; this.NotifyPropertyChanged(nameof(Form)); } }
        /// <summary>
        /// Gives full opacity when CanValidate is true and 0.6 otherwise.
        /// </summary>
        public double ButtonValidateOpacity { get => CanValidate ? 1 : 0.6; }

        #endregion

        #region ViewModel methods
        public bool CanValidate
        {
            get
            {
                bool hasAMandatoryFiledEmpty = false;
                if (_form != null)
                {
                    // The local holds true when no mandatory field has a null or empty Value.
                    // Example: with two mandatory fields and one left empty, Any finds it, the
                    // negation gives false, and validation stays disabled.
                    hasAMandatoryFiledEmpty = !_form.Fields.Any(f => string.IsNullOrEmpty(f.Value) && f.IsMandatory);
                }
                return hasAMandatoryFiledEmpty;
            }
        }
        private async Task Validate()
        {
            // Nothing is checked or sent while a mandatory field is empty.
            if (CanValidate)
            {
                // Each rule sets the IsNotValid flag of its field by a fixed index that matches
                // GenerateForm's order: 0 last name, 1 first name, 2 birth date, 3 email, 4 email
                // confirmation compared to 3, 5 zip code, 6 password, 7 password confirmation
                // compared to 6.
                Form.Fields[0].IsNotValid = !_validatorService.IsText(Form.Fields[0].Value);
                Form.Fields[1].IsNotValid = !_validatorService.IsText(Form.Fields[1].Value);
                Form.Fields[2].IsNotValid = !_validatorService.IsDate(Form.Fields[2].Value);
                Form.Fields[3].IsNotValid = !_validatorService.IsEmail(Form.Fields[3].Value);
                Form.Fields[4].IsNotValid = !_validatorService.IsSameString(Form.Fields[3].Value, Form.Fields[4].Value);
                Form.Fields[5].IsNotValid = !_validatorService.IsZipCode(Form.Fields[5].Value);
                // Every flag is recomputed on each attempt, so a field corrected since the last
                // try loses its error.
                Form.Fields[7].IsNotValid = !_validatorService.IsSameString(Form.Fields[6].Value, Form.Fields[7].Value);
                Form.Fields[6].IsNotValid = !_validatorService.CertifiedPassword(Form.Fields[6].Value);

                // The account request is built and sent only when the form reports every field
                // valid; otherwise the fresh flags remain for display.
                if (_form.AllFieldsValide())
                {
                    CreateDonneurInput donneur = new CreateDonneurInput()
                    {
                        Nom = _form.Fields[0].Value,
                        Prenom = _form.Fields[1].Value,
                        DateNaissance = DateTime.Parse(_form.Fields[2].Value),
                        Email = _form.Fields[3].Value,
                        ConfirmEmail = _form.Fields[4].Value,
                        CodePostal = _form.Fields[5].Value,
                        Mdp = _form.Fields[6].Value,
                        ConfirmMdp = _form.Fields[7].Value
                    };

                    DonneurCreationStatus creationStatus = await _profileService.CreateDonneur(donneur);

                    // Only Created leads back to the previous view. ErrorNotFound gets a dedicated
                    // popup that receives the submitted data, and any other status shows the
                    // generic bad-request message.
                    switch (creationStatus)
                    {
                        case DonneurCreationStatus.Created:
                            await _popupService.ShowPopup(Labels.Success, (Color)Application.Current.Resources["DonorBlue"], Labels.SuccessRequestMessage, null, Labels.OK);
                            ShowPreviousView?.Invoke(null, null);
                            break;
                        case DonneurCreationStatus.ErrorAlreadyExists:
                            await _popupService.ShowPopup(Labels.Error, (Color)Application.Current.Resources["DonorRed"], Labels.AccountAlreadyExistsMessage, null, Labels.OK);
                            break;
                        case DonneurCreationStatus.ErrorNotFound:
                            await _popupService.ShowRequestAccessErrorPopup(donneur, Labels.OK);
                            break;
                        default:
                            await _popupService.ShowPopup(Labels.Error, (Color)Application.Current.Resources["DonorRed"], Labels.BadRequestMessage, null, Labels.OK);
                            break;
                    }
                }

                // Raised after every attempt, valid or not, so bindings re-read Form and pick up
                // the IsNotValid flags.
                NotifyPropertyChanged(nameof(Form));
            }
        }
        private void GenerateForm()
        {
            _form = new Form();
            _form.Fields.Add(new FieldEntry()
            {
                Title = Labels.FormLastNameTitle,
                TextPlaceHolder = Labels.FormLastName,
                NotValidMessageError = "Entrer votre nom",
                IsMandatory = true
            });

            _form.Fields.Add(new FieldEntry()
            {
                Title = Labels.FormFirstNameTitle,
                TextPlaceHolder = Labels.FormFirstName,
                NotValidMessageError = "Entrer votre prénom",
                IsMandatory = true
            });

            // The birth date picker starts 18 years before today.
            _form.Fields.Add(new FieldDatePicker()
            {
                Title = Labels.FormBirthdayTitle,
                NotValidMessageError = "Entrer une date de naissance valide",
                IsMandatory = true,
                SelectedDate = DateTime.Now.AddYears(-18)
            });

            _form.Fields.Add(new FieldEntry()
            {
                Title = Labels.FormEmailTitle,
                TextPlaceHolder = Labels.FormEmailTitle,
                NotValidMessageError = "Entrer votre adresse Email",
                KeyboardFormat = Keyboard.Email,
                IsMandatory = true
            });

            _form.Fields.Add(new FieldEntry()
            {
                Title = Labels.FormConfirmEmailTitle,
                TextPlaceHolder = Labels.FormConfirmEmail,
                NotValidMessageError = "les adresses mails doivent être identiques",
                KeyboardFormat = Keyboard.Email,
                IsMandatory = true
            });

            _form.Fields.Add(new FieldEntry()
            {
                Title = Labels.FormZipCodeTitle,
                TextPlaceHolder = Labels.FormZipCode,
                NotValidMessageError = "Entrer un code postal valide",
                KeyboardFormat = Keyboard.Numeric,
                IsMandatory = true
            });

            _form.Fields.Add(new FieldEntry()
            {
                Title = Labels.FormPasswordTitle,
                TextPlaceHolder = Labels.FormPassword,
                NotValidMessageError = Labels.FormPasswordError,
                Hint = Labels.FormPasswordRules,
                IsPassword = true,
                IsMandatory = true
            });

            _form.Fields.Add(new FieldEntry()
            {
                Title = Labels.FormConfirmPasswordTitle,
                TextPlaceHolder = Labels.FormConfirmPassword,
                NotValidMessageError = Labels.FormConfirmPasswordError,
                IsPassword = true,
                IsMandatory = true
            });
            // Raised once all eight fields exist; the field-change handler is attached right after
            // it.
            FormReadyInteraction?.Raise();

            // Each call creates a new Form, so the handler is attached to that new instance.
            _form.OnFieldChanged += Form_OnFieldChanged;
        }

        /// <summary>
        /// Any field edit can change whether every mandatory field is filled, so both dependent
        /// properties are raised again.
        /// </summary>
        private void Form_OnFieldChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(nameof(CanValidate));
            NotifyPropertyChanged(nameof(ButtonValidateOpacity));
        }
        #endregion

        #region IEntryViewModel methods
        public override string Title => Labels.RequestAccessTitle;
        public override Task InitializeAfterNavigationAsync()
        {
            GenerateForm();
            // Raised explicitly because GenerateForm swapped in the form without notifying these
            // properties.
            NotifyPropertyChanged(nameof(CanValidate));
            NotifyPropertyChanged(nameof(ButtonValidateOpacity));

            return Task.CompletedTask;
        }
        public override Task InitializeBeforeNavigationAsync()
        {
            return Task.CompletedTask;
        }
        #endregion

        /// <summary>
        /// Raised with a null sender and null arguments, and only after a successful creation.
        /// </summary>
        public event EventHandler ShowPreviousView;


        #region IFormViewModel methods
        public IInteraction FormReadyInteraction { get; set; }
        /// <summary>
        /// A new Command is created on every read, and Validate runs inside ProcessDataLoad.
        /// </summary>
        public ICommand OnValidationCommand { get => new Command(async () => { await ProcessDataLoad(Validate); }); }

        #endregion
    }
}
