/*
 * Lets the user enter a password for an identifier that arrives in the navigation parameter, and
 * routes them according to the authentication outcome. The command calls Validate, which sends the
 * credentials to the authentication service and switches on the returned code. Depending on the
 * code, it goes to the profile, phone check, account info or invite code pages, or shows a popup
 * and goes back. IsBusy is raised for the service call and lowered after it, and any exception is
 * logged and turned into a generic error popup.
 */
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Models.Authentication;
using Quasarel.AppDonneur.Core.Models.Parameters;
using Quasarel.AppDonneur.Core.Resources;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using Dorbetor.Prileno.Framework.Xamarin.ViewModels;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Dorbetor.Prileno.Framework.Xamarin.Extensions;

namespace Quasarel.AppDonneur.Core.ViewModels
{
    public class AuthenticationPasswordViewModel : ViewModelBase<AuthenticationPasswordViewModelParameter>
    {
        public AuthenticationPasswordViewModel(INavigationService navigationService,
                                               ILogProvider logProvider,
                                               IProfileService profileService,
                                               IUserAuthentificationService userAuthentificationService,
                                               IPopupService popupService) : base(logProvider, navigationService)
        {
            _profileService = profileService;
            _popupService = popupService;
            _userAuthentificationService = userAuthentificationService;
        }

        private readonly IProfileService _profileService;

        private readonly IPopupService _popupService;

        private readonly IUserAuthentificationService _userAuthentificationService;

        #region Properties databing

        public override string Title => Labels.AuthentificationTitle;

        private string _password = null;

        public string Password
        {
            get => _password;
            set => SetProperty(ref _password, value);
        }

        /// <summary>
        /// Set to true only when Validate runs with an empty password, and cleared at the start of
        /// every validation that gets past that check.
        /// </summary>
        private bool _isPasswordInvalidVisible = false;

        public bool IsPasswordInvalidVisible
        {
            get => _isPasswordInvalidVisible;
            set => SetProperty(ref _isPasswordInvalidVisible, value);
        }

        /// <summary>
        /// A new Command is built on each read of the property; Validate catches its own
        /// exceptions, so the async lambda does not let them escape.
        /// </summary>
        public ICommand ValidateCommand => new Command(async () => { await Validate(); });

        #endregion

        #region Methods

        /// <summary>
        /// Nothing is prepared on navigation; the parameter is only read when Validate runs.
        /// </summary>
        public override Task InitializeAfterNavigationAsync()
        {
            return Task.CompletedTask;
        }

        public override Task InitializeBeforeNavigationAsync()
        {
            return Task.CompletedTask;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Exceptions from the service call and from every navigation or popup inside the switch
        /// land in the catch below, so the caller never sees a failure.
        /// </summary>
        private async Task Validate()
        {
            // Returns before IsBusy is set, so an empty password (null or "") only shows the
            // inline error and never calls the service.
            if (string.IsNullOrEmpty(Password))
            {
                this.IsPasswordInvalidVisible = true;
                return;
            }

            IsBusy = true;
            IsPasswordInvalidVisible = false;

            // The identifier comes from the navigation parameter and the password from the bound
            // field.
            AuthenticationCredentials credentials = new AuthenticationCredentials()
            {
                Identifier = Parameter.Identifier,
                Password = Password
            };

            try
            {
                var result = await _userAuthentificationService.Authenticate(credentials);

                switch (result.Code)
                {
                    case AuthenticationResult.AuthenticationResultCode.Valid_account:
                        {
                            // After a successful login the whole back stack is cleared, so the
                            // authentication pages cannot be reached with back navigation.
                            await NavigationService.NavigateToInsideParentAsync<ProfileViewModel>();
                            await NavigationService.RemoveBackStackAsync();
                            break;
                        }
                    case AuthenticationResult.AuthenticationResultCode.Validating_phone:
                        {
                            // The phone check page receives both identifier and password because
                            // it authenticates again once the SMS code is accepted.
                            AuthenticationPhoneCheckViewModelParameter phoneCheckParam = new AuthenticationPhoneCheckViewModelParameter()
                            {
                                Identifier = Parameter.Identifier,
                                Password = Password
                            };

                            await NavigationService.NavigateToInsideParentAsync<AuthenticationPhoneCheckViewModel, AuthenticationPhoneCheckViewModelParameter>(phoneCheckParam);
                            // Only the last back-stack entry is dropped here, unlike the full
                            // clear on a valid account.
                            await NavigationService.RemoveLastFromBackStackAsync();
                            break;
                        }
                    case AuthenticationResult.AuthenticationResultCode.Validating_email:
                        {
                            // The email still needs confirming, so the user is told and sent back
                            // without logging in.
                            await _popupService.ShowPopup(Labels.AuthenticationEmailCheckTitle,
                                                                            Labels.AuthenticationEmailCheckText);
                            await NavigationService.GoBackAsync();
                            break;
                        }
                    case AuthenticationResult.AuthenticationResultCode.Unlinked_account:
                        {
                            await NavigationService.NavigateToInsideParentAsync<AuthenticationInfosViewModel>();
                            await NavigationService.RemoveLastFromBackStackAsync();
                            break;
                        }
                    case AuthenticationResult.AuthenticationResultCode.Unlinked_Account_with_code:
                        {
                            // The invitation code returned by the service is passed on to prefill
                            // the invite code page.
                            AuthenticationInviteCodeViewModelParameter inviteCodeParam = new AuthenticationInviteCodeViewModelParameter()
                            {
                                InviteCode = result.CodeInvitation
                            };

                            await NavigationService.NavigateToInsideParentAsync<AuthenticationInviteCodeViewModel, AuthenticationInviteCodeViewModelParameter>(inviteCodeParam);
                            await NavigationService.RemoveLastFromBackStackAsync();
                            break;
                        }
                    // Unknown user and wrong password share one message, and the user is sent back
                    // a page.
                    case AuthenticationResult.AuthenticationResultCode.Invalid_username:
                    case AuthenticationResult.AuthenticationResultCode.Invalid_password:
                        {
                            await _popupService.ShowPopup(Labels.Error, Labels.AuthenticationInvalidCredentials);
                            await NavigationService.GoBackAsync();
                            break;
                        }
                    // Any other code shows the generic error and leaves the user on this page to
                    // retry.
                    default:
                        {
                            await _popupService.ShowPopup(Labels.Error, Labels.ErrorMessage);
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                this.Logger.LogError(ex);
                await _popupService.ShowPopup(Labels.Error, Labels.ErrorMessage);
            }

            // Runs after either the switch or the catch, since the catch does not rethrow.
            IsBusy = false;
        }

        #endregion
    }
}
