/*
 * Shows the invite code screen of the authentication flow. It copies the code from its navigation
 * parameter into InviteCode after navigation and has no other logic.
 */
using Quasarel.AppDonneur.Core.Models.Parameters;
using Quasarel.AppDonneur.Core.Resources;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using Dorbetor.Prileno.Framework.Xamarin.ViewModels;
using System.Threading.Tasks;

namespace Quasarel.AppDonneur.Core.ViewModels
{
    public class AuthenticationInviteCodeViewModel : ViewModelBase<AuthenticationInviteCodeViewModelParameter>
    {
        private string _inviteCode;
        public AuthenticationInviteCodeViewModel(INavigationService navigationService, ILogProvider logProvider)
            : base(logProvider, navigationService) 
        {
        }

        #region Properties
        public override string Title => Labels.AuthentificationTitle;

        public string InviteCode
        {
            get => _inviteCode;
            set => SetProperty(ref _inviteCode, value);
        }
        #endregion

        #region Override methods

        public override Task InitializeAfterNavigationAsync()
        {
            // The null-conditional read leaves InviteCode null instead of throwing when the page
            // is opened without a parameter. SetProperty notifies the view of the copied value.
            InviteCode = Parameter?.InviteCode;
            return Task.CompletedTask;
        }      
        public override Task InitializeBeforeNavigationAsync()
        {
            return Task.CompletedTask;
        }
        #endregion
    }
}
