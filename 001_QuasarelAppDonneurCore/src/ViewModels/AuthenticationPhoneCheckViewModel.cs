/*
 * Checks an SMS code for the identifier passed in the navigation parameter, then logs in again
 * with the stored identifier and password. Validate asks the OIDC token service whether the code
 * is valid. If it is not, it shows an error and flags the field. If it is, it authenticates and
 * goes to the profile or to the invite code page. Any other authentication result is thrown as a
 * BusinessException and, like every other failure, is logged and shown as a generic error popup.
 */
using Quasarel.AppDonneur.Core.Exceptions;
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
    public class AuthenticationPhoneCheckViewModel : ViewModelBase<AuthenticationPhoneCheckViewModelParameter>
    {
        public AuthenticationPhoneCheckViewModel(INavigationService navigationService,
                                               ILogProvider logProvider,
                                               IProfileService profileService,
                                               IOidcTokenService oidcService,
                                               IUserAuthentificationService userAuthentificationService,
                                               IPopupService popupService) : base(logProvider, navigationService)
        {
            _profileService = profileService;
            _oidcService = oidcService;
            _popupService = popupService;
            _userAuthentificationService = userAuthentificationService;
        }

        private readonly IProfileService _profileService;

        private readonly IOidcTokenService _oidcService;

        private readonly IPopupService _popupService;

        private readonly IUserAuthentificationService _userAuthentificationService;

        /// <summary>
        /// Bound to the code entry and sent to the OIDC service exactly as typed.
        /// </summary>
        private string _code = null;

        private bool _isCodeInvalidVisible = false;

        #region Properties databing

        public override string Title => Labels.AuthentificationTitle;

        public string Code
        {
            get => _code;
            set => SetProperty(ref _code, value);
        }

        public bool IsCodeInvalidVisible
        {
            get => _isCodeInvalidVisible;
            set => SetProperty(ref _isCodeInvalidVisible, value);
        }

        public ICommand ValidateCommand => new Command(async () => { await Validate(); });

        #endregion

        #region Methods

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
        /// Unlike the password page, this does not check for an empty code first; an empty or null
        /// code goes straight to the service.
        /// </summary>
        private async Task Validate()
        {
            IsBusy = true;
            IsCodeInvalidVisible = false;
            try
            {
                // If there is no navigation parameter, the null-conditional passes a null
                // identifier rather than throwing here.
                bool codeValide = await _oidcService.CheckPhoneNumber(Parameter?.Identifier, Code);

                if (codeValide)
                {
                    // Reuses the credentials the password page put in the parameter, so the user
                    // does not have to type the password again.
                    AuthenticationCredentials credentials = new AuthenticationCredentials()
                    {
                        Identifier = Parameter?.Identifier,
                        Password = Parameter?.Password
                    };

                    var authenticationResult = await _userAuthentificationService.Authenticate(credentials);

                    // A valid account clears the whole back stack, as the password page does for
                    // the same result.
                    if (authenticationResult.Code == AuthenticationResult.AuthenticationResultCode.Valid_account)
                    {
                        await NavigationService.NavigateToInsideParentAsync<ProfileViewModel>();
                        await NavigationService.RemoveBackStackAsync();
                    }
                    else if (authenticationResult.Code == AuthenticationResult.AuthenticationResultCode.Unlinked_Account_with_code)
                    {
                        AuthenticationInviteCodeViewModelParameter inviteCodeParam = new AuthenticationInviteCodeViewModelParameter()
                        {
                            InviteCode = authenticationResult.CodeInvitation
                        };

                        await NavigationService.NavigateToInsideParentAsync<AuthenticationInviteCodeViewModel, AuthenticationInviteCodeViewModelParameter>(inviteCodeParam);
                        await NavigationService.RemoveLastFromBackStackAsync();
                    }
                    else
                    {
                        // Throwing sends every other result code into the catch below, so the user
                        // sees the generic error message while the code value is logged.
                        throw new BusinessException($"L'authetification a échoué suite à la validation du code SMS authenticationResult.Code='{authenticationResult.Code}'");
                    }
                }
                else
                {
                    // A rejected code shows a popup and the inline error, and leaves the user on
                    // this page to enter the code again.
                    await _popupService.ShowPopup(Labels.Error, Labels.AuthenticationInvalidCode);
                    this.IsCodeInvalidVisible = true;
                }
            }
            catch (Exception ex)
            {
                this.Logger.LogError(ex);
                await _popupService.ShowPopup(Labels.Error, Labels.ErrorMessage);
            }

            // Reached after both success and the catch, since exceptions are not rethrown.
            IsBusy = false;
        }

        #endregion
    }
}
