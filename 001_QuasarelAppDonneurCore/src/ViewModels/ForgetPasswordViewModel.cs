/*
 * Drives the forgotten-password screen. After navigation it builds a one-field mandatory form. The
 * validate command either reports an invalid identifier or sends the reset request through the
 * profile service. CanValidate recomputes the button's enabled state and opacity from the form,
 * and Validate calls it again after every attempt. While the request runs IsBusy is set; success
 * shows a confirmation popup and goes back, and each kind of failure gets its own popup.
 */
using System;
using System.Net;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows.Input;
using Quasarel.AppDonneur.Core.Exceptions;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.ViewModels.Core;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.Resources;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using Dorbetor.Prileno.Framework.Xamarin.ViewModels;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.ViewModels
{
    public class ForgetPasswordViewModel : QuasarelViewModelBase
    {
        private readonly INavigationService _navigationService;
        private readonly IDataValidatorService _validatorService;
        private readonly IPopupService _popupService;
        private readonly IProfileService _profileService;
        
        public ForgetPasswordViewModel(INavigationService navigationService, 
            IDataValidatorService validatorService, 
            IPopupService popupService,
            IProfileService profileService,
            ILogProvider logProvider) :base(logProvider, navigationService)
        {
            _navigationService = navigationService;
            _validatorService = validatorService;
            _popupService = popupService;
            _profileService = profileService;
        }

        public override string AnalyticsViewName => "Oubli mot de passe";

        private Form _form;
        public Form Form
        {
            get => _form;
            set
            {
                _form = value;
                NotifyPropertyChanged(nameof(Form));
            }
        }
        
        private double _buttonValidateOpacity;
        public double ButtonValidateOpacity
        {
            get => _buttonValidateOpacity;
            set
            {
                _buttonValidateOpacity = value;
                NotifyPropertyChanged(nameof(ButtonValidateOpacity));
            }
        }

        private bool _buttonEnabled;
        public bool ButtonEnabled
        {
            get => _buttonEnabled;
            set
            {
                _buttonEnabled = value;
                NotifyPropertyChanged(nameof(ButtonEnabled));
            }
        }

        public IInteraction FormReadyInteraction { get; set; }
        
        private ICommand _onValidationCommand;
        public ICommand OnValidationCommand
        {
            get
            {
                // Built on first read and cached in the field, so every later read returns the
                // same command instance.
                return _onValidationCommand ??= new Command(async () =>
                {
                    await Validate();
                });
            }
        }

        public override string Title => Labels.ForgetPasswordTitle;

        public override bool IsProfileVisible => false;
        public override bool IsProfileActiveVisible => true;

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
            // A null form, before GenerateForm has run, counts as invalid, so the button stays
            // disabled; disabled gives opacity 0.6, enabled gives 1.
            ButtonEnabled = Form?.AllFieldsValideWithMandatory() ?? false;
            ButtonValidateOpacity = ButtonEnabled ? 1 : 0.6;
            return ButtonEnabled;
        }
        
        private void GenerateForm()
        {
            // Writes the backing field, not the Form property, so no Form change notification is
            // raised here; FormReadyInteraction is the signal raised once the field is added.
            _form = new Models.Form();

            _form.Fields.Add(new FieldEntry()
            {
                Title = Labels.FormIdTitle,
                TextPlaceHolder = Labels.Id2Form,
                NotValidMessageError = Labels.Id2ErrorForm,
                IsMandatory = true
            });
            FormReadyInteraction?.Raise();
        }
        
        
        private async Task Validate()
        {
            // Only the first field is checked, since GenerateForm adds exactly one; this assumes
            // the form has already been generated.
            if (Form.Fields[0].IsNotValid)
            {
                await _popupService.ShowPopup(Labels.Error, (Color) Xamarin.Forms.Application.Current.Resources["DonorRed"],Labels.Id2Error, null, Labels.OK);
            }
            else
            {
                await RequestInitpassword();
            }

            // Raised after either branch so bindings re-read the field's state, then the button
            // state is recomputed to match.
            NotifyPropertyChanged(nameof(Form));
            CanValidate();
        }

        private async Task RequestInitpassword()
        {
            // Cleared in the finally block, so IsBusy resets on success, on an API error and on
            // any other exception.
            IsBusy = true;
            try
            {
                // The first field's value is the identifier sent; the success popup and the
                // navigation back run only if this call does not throw.
                await _profileService.DemandeReinitialisationMdp(Form.Fields[0].Value);
                await _popupService.ShowPopup(Labels.Success, (Color) Xamarin.Forms.Application.Current.Resources["DonorBlue"],Labels.SuccessRequestMessage, null, Labels.OK);
                await NavigationService.GoBackAsync();
            }
            catch (ApiException e)
            {
                // A 404 from the API means the identifier is unknown; any other API status gets
                // the generic bad-request message.
                if (e.StatusCode == HttpStatusCode.NotFound)
                {
                    await _popupService.ShowPopup("Erreur", (Color) Xamarin.Forms.Application.Current.Resources["DonorRed"], "L'identifiant entré n'existe pas", null, Labels.OK);                    
                }
                else
                {
                    await _popupService.ShowPopup(Labels.Error, (Color) Xamarin.Forms.Application.Current.Resources["DonorRed"],Labels.BadRequestMessage, null, Labels.OK);
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions other than ApiException are logged before a generic popup; the
                // ApiException catch has to come first or this one would take every exception.
                Logger.Log(Dorbetor.Prileno.Framework.Xamarin.Models.LogLevel.Error, null, ex);
                await _popupService.ShowPopup(Labels.Error, Labels.ErrorMessage, null, Labels.OK, TextAlignment.Center);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
