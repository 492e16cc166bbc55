/*
 * Runs a one-field form where the user enters an email to ask for an identifier reset. After
 * navigation, GenerateForm builds the form and signals the view through FormReadyInteraction, and
 * CanValidate sets whether the validate button is enabled and how opaque it is. The validate
 * command checks the email format and shows an error popup if it fails. Otherwise it calls the
 * profile service and, on success, confirms and navigates back. API errors map to a not-found
 * message or a bad-request message.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using System.Windows.Input;
using Dorbetor.Prileno.Framework.Xamarin.Models;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using Quasarel.AppDonneur.Core.Exceptions;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Resources;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.ViewModels.Core;
using Xamarin.Forms;
using Dorbetor.Prileno.Framework.Xamarin.ViewModels;

namespace Quasarel.AppDonneur.Core.ViewModels
{
    public class ForgetIdViewModel : QuasarelViewModelBase
    {
        private readonly INavigationService _navigationService;
        private readonly IDataValidatorService _validatorService;
        private readonly IPopupService _popupService;
        private readonly IProfileService _profileService;
        private double _buttonValidateOpacity;
        private ICommand _onValidationCommand;
        private Form _form;
        private bool _buttonEnabled;

        public IInteraction FormReadyInteraction { get; set; }

        public ForgetIdViewModel(INavigationService navigationService,
            IDataValidatorService validatorService,
            IPopupService popupService,
            IProfileService profileService,
                                 ILogProvider logProvider)
            : base(logProvider, navigationService)
        {
            _navigationService = navigationService;
            _validatorService = validatorService;
            _popupService = popupService;
            _profileService = profileService;
            // Created once here and exposed unchanged through OnValidationCommand.
            _onValidationCommand = new Command(async () => { await Validate(); });
        }

        public override string AnalyticsViewName => "Oubli Id";

        public override bool IsProfileVisible => false;

        public override bool IsProfileActiveVisible => true;

        public bool ButtonEnabled
        {
            get => _buttonEnabled;
            set
            {
                _buttonEnabled = value;
                NotifyPropertyChanged(nameof(ButtonEnabled));
            }
        }

        public Form Form { get => _form; set => SetProperty(ref _form, value); }

        public double ButtonValidateOpacity { get => _buttonValidateOpacity; set => SetProperty(ref _buttonValidateOpacity, value); }

        public ICommand OnValidationCommand => _onValidationCommand;

        public override string Title => Labels.ForgetIdTitle;

        public override Task InitializeAfterNavigationAsync()
        {
            GenerateForm();
            return Task.CompletedTask;
        }

        public override Task InitializeBeforeNavigationAsync()
        {
            return Task.CompletedTask;
        }

        public bool CanValidate()
        {
            // Enabled only when a form exists and all mandatory fields are valid; before the form
            // is built the button stays disabled.
            ButtonEnabled = Form?.AllFieldsValideWithMandatory() ?? false;
            // Full opacity when enabled and 0.6 when disabled.
            ButtonValidateOpacity = ButtonEnabled ? 1 : 0.6;
            return ButtonEnabled;
        }

        private void GenerateForm()
        {
            // Assigns the backing field, so no Form change notification fires here. The view
            // learns of the new form only through FormReadyInteraction, and only if one is
            // attached.
            _form = new Form();

            _form.Fields.Add(new FieldEntry()
            {
                Title = Labels.FormEmailTitle,
                TextPlaceHolder = Labels.FormEmail,
                NotValidMessageError = Labels.FormEmailError,
                KeyboardFormat = Keyboard.Email,
                IsMandatory = true
            });

            FormReadyInteraction?.Raise();
        }

        private async Task Validate()
        {
            // Only the single email field is checked. Its IsNotValid flag is set either way, so
            // the view can show or clear the error.
            Form.Fields[0].IsNotValid = !_validatorService.IsEmail(Form.Fields[0].Value);

            if (Form.Fields[0].IsNotValid)
            {
                await _popupService.ShowPopup(Labels.Error, (Color)Application.Current.Resources["DonorRed"], Labels.EmailError, null, Labels.OK);

            }
            else
            {
                await RequestInitID();
            }
            // Form is re-announced so field error states refresh, then CanValidate recomputes the
            // button state.
            NotifyPropertyChanged(nameof(Form));
            CanValidate();
        }

        private async Task RequestInitID()
        {
            // IsBusy stays true through the request, the popup and the navigation; the finally
            // block resets it on every path.
            IsBusy = true;
            try
            {
                await _profileService.DemandeReinitialisationID(Form.Fields[0].Value);
                await _popupService.ShowPopup(Labels.Success, (Color)Application.Current.Resources["DonorBlue"], Labels.SuccessRequestMessage, null, Labels.OK);
                await NavigationService.GoBackAsync();
            }
            catch (ApiException e)
            {
                // A 404 from the API means the email is unknown and gets its own message; any
                // other API status gets the bad-request message.
                if (e.StatusCode == HttpStatusCode.NotFound)
                {
                    await _popupService.ShowPopup("Erreur", (Color)Application.Current.Resources["DonorRed"], "Votre adresse email n'est pas dans notre base de donnée.", null, Labels.OK);
                }
                else
                {
                    await _popupService.ShowPopup(Labels.Error, (Color)Application.Current.Resources["DonorRed"], Labels.BadRequestMessage, null, Labels.OK);
                }
            }
            catch (Exception ex)
            {
                // Failures that are not API errors are logged and shown with the generic error
                // popup.
                Logger.Log(LogLevel.Error, null, ex);
                await _popupService.ShowPopup(Labels.Error, Labels.ErrorMessage, null, Labels.OK);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
