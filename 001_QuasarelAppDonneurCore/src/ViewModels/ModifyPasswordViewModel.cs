/*
 * Form-driven view model for changing the password: three password fields (old, new, confirmation)
 * are built once in the constructor, and the view binds to Form, CanValidate and
 * ButtonValidateOpacity. Each field edit raises OnFieldChanged, which re-notifies the two derived
 * properties so the button reflects whether the form reports all fields valid. The validate
 * command re-checks every field through the validator service and compares new with confirmation.
 * Only if the form then reports all fields valid does it send the change to the profile service.
 * Success shows a popup and raises ShowPreviousView.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Resources;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.ViewModels.Core;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.ViewModels
{
    public class ModifyPasswordViewModel : QuasarelViewModelBase
    {
        private readonly INavigationService _navigationService;
        private readonly IDataValidatorService _validatorService;
        private readonly IProfileService _profileService;
        private readonly IPopupService _popupService;

        private Form _form;

        /// <summary>
        /// Raised with null sender and null arguments after a successful change; this class does no
        /// back navigation itself and leaves it to the subscriber.
        /// </summary>
        public event EventHandler ShowPreviousView;

        public ModifyPasswordViewModel(INavigationService navigationService
                                       , IDataValidatorService validatorService
                                       , IProfileService profileService
                                       , IPopupService popupService
                                       , ILogProvider logProvider)
            : base(logProvider, navigationService)
        {
            _navigationService = navigationService;
            _validatorService = validatorService;
            _profileService = profileService;
            _popupService = popupService;
            // The form must exist before any binding reads Form or CanValidate, and GenerateForm
            // is also where the field-change handler gets wired.
            GenerateForm();
        }

        public override bool IsProfileVisible => false;
        public override bool IsProfileActiveVisible => true;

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
        /// Full opacity when the form can be submitted and 0.6 otherwise, so the button looks
        /// disabled until every field is valid.
        /// </summary>
        public double ButtonValidateOpacity => CanValidate ? 1 : 0.6;

        /// <summary>
        /// Comparing the null-conditional result with true makes this false when Form is null
        /// instead of throwing.
        /// </summary>
        public bool CanValidate => Form?.AllFieldsValide() == true;

        #region "Commands"

        /// <summary>
        /// A new Command instance is created on every read of this property.
        /// </summary>
        public ICommand OnValidationCommand => new Command(async () => await Validate());

        #endregion

        #region Configuration and Init

        public override string Title => Labels.ModifyPasswordTitle;

        public override Task InitializeAfterNavigationAsync()
        {
            return Task.CompletedTask;
        }

        #endregion

        private async Task Validate()
        {
            // Fields are addressed by position, matching the order GenerateForm adds them: 0 is
            // the old password, 1 the new one, 2 the confirmation. All three get the same password
            // rule check.
            Form.Fields[0].IsNotValid = !_validatorService.CertifiedPassword(Form.Fields[0].Value);
            Form.Fields[1].IsNotValid = !_validatorService.CertifiedPassword(Form.Fields[1].Value);
            Form.Fields[2].IsNotValid = !_validatorService.CertifiedPassword(Form.Fields[2].Value);
            if (!Form.Fields[0].IsNotValid && !Form.Fields[1].IsNotValid && !Form.Fields[2].IsNotValid)
            {
                // Reached only when all three pass the rule, so the mismatch popup never stacks on
                // the generic form-error popup; both new and confirmation are flagged on a
                // mismatch.
                if (!_validatorService.IsSameString(Form.Fields[1].Value, Form.Fields[2].Value))
                {
                    Form.Fields[1].IsNotValid = true;
                    Form.Fields[2].IsNotValid = true;
                    await _popupService.ShowPopup(Labels.Error, Color.Red, Labels.Mdp2Error, null, Labels.OK);
                }
            }
            else
            {
                await _popupService.ShowPopupFormError();
            }

            // Evaluated after the checks above, so the request is sent only if the form's own
            // check now passes; otherwise the method just refreshes the form binding.
            if (_form.AllFieldsValide())
            {
                AnalyticsService.LogEvent("Validation nouveau mot de passe");
                IsBusy = true;

                try
                {
                    // The service receives all three values, including the confirmation. A false
                    // result is treated as a rejected request and shows the bad-request message,
                    // while an exception is logged and shows the generic error.
                    bool result = await _profileService.ModifierMdp(new ModifierMdpInput()
                    {
                        AncienMotDePasse = Form.Fields[0].Value,
                        NouveauMotDePasse = Form.Fields[1].Value,
                        ConfirmationMotDePasse = Form.Fields[2].Value
                    });
                    if (result)
                    {
                        await _popupService.ShowPopup(Labels.Success, Labels.SuccessRequestMessage, null, Labels.OK);
                        ShowPreviousView?.Invoke(null, null);
                    }
                    else
                    {
                        await _popupService.ShowPopup(Labels.Error, Color.Red, Labels.BadRequestMessage, null, Labels.OK);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log(Dorbetor.Prileno.Framework.Xamarin.Models.LogLevel.Error, null, ex);
                    await _popupService.ShowPopup(Labels.Error, Color.Red, Labels.ErrorMessage, null, Labels.OK);
                }

                // IsBusy is cleared after the try/catch, once the success or error popup has been
                // awaited.
                IsBusy = false;
            }

            // Form's instance does not change, so this notification is what makes the view pick up
            // the IsNotValid flags set in place on its fields.
            NotifyPropertyChanged(nameof(Form));
        }

        private void GenerateForm()
        {
            // Builds the three password fields in the fixed order Validate relies on; only the
            // new-password field carries the rules hint.
            _form = new Form();
            _form.Fields.Add(new FieldEntry()
            {
                Title = Labels.OldMdpForm,
                TextPlaceHolder = Labels.FormPassword,
                NotValidMessageError = Labels.OldMdpErrorForm,
                IsPassword = true
            });
            _form.Fields.Add(new FieldEntry()
            {
                Title = Labels.NewMdpForm,
                TextPlaceHolder = Labels.FormPassword,
                NotValidMessageError = Labels.NewMdpErrorForm,
                Hint = Labels.FormPasswordRules,
                IsPassword = true
            });
            _form.Fields.Add(new FieldEntry()
            {
                Title = Labels.ConfirmMdpForm,
                TextPlaceHolder = Labels.FormConfirmPassword,
                NotValidMessageError = Labels.ConfirmMdpErrorForm,
                IsPassword = true
            });
            // Only the form built here is subscribed; a Form assigned later through the property
            // setter gets no handler, so CanValidate would not refresh on its edits.
            _form.OnFieldChanged += Form_OnFieldChanged;
        }

        private void Form_OnFieldChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(nameof(CanValidate));
            NotifyPropertyChanged(nameof(ButtonValidateOpacity));
        }

        public override Task InitializeBeforeNavigationAsync()
        {
            return Task.CompletedTask;
        }
    }
}
