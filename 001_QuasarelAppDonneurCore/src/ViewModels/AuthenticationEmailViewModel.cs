/*
 * Handles the identifier step of sign-in. It prefills the identifier with a hint stored in the app
 * properties. On validation it either shows an invalid-identifier message or opens the password
 * page with the typed identifier passed as a parameter.
 */
using Quasarel.AppDonneur.Core.Models.Parameters;
using Quasarel.AppDonneur.Core.Resources;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using Dorbetor.Prileno.Framework.Xamarin.ViewModels;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.ViewModels
{
    public class AuthenticationEmailViewModel : ViewModelBase
    {
        private readonly IAppPropertiesService _appPropertiesService;

        private string _identifier;
        private bool _isIdentifierInvalidVisible;

        public AuthenticationEmailViewModel(INavigationService navigationService, 
            IAppPropertiesService appPropertiesService, 
            ILogProvider logProvider)
            : base(logProvider, navigationService)
        {
            _appPropertiesService = appPropertiesService;
        }

        public override string Title => Labels.AuthentificationTitle;        
    
#region BindableProperty

        public string Identifier
        {
            get => _identifier;
            set => SetProperty(ref _identifier, value);
        }
#endregion

        /// <summary>
        /// A new command is created each time this property is read.
        /// </summary>
        public ICommand ValidateCommand =>
                 new Command(async () =>
                 {
                     await Validate();
                 }
             );


        public bool IsIdentifierInvalidVisible
        {
            get => _isIdentifierInvalidVisible;
            set => SetProperty(ref _isIdentifierInvalidVisible, value);
        }     

        public override Task InitializeAfterNavigationAsync()
        {
            // Reads the value stored under the LOGIN_HINT_KEY app property. It overwrites the
            // identifier each time this initialization runs, discarding any text typed earlier.
            string loginHint = _appPropertiesService.GetValue<string>("LOGIN_HINT_KEY");
            Identifier = loginHint;


            return Task.CompletedTask;
        }

        public override Task InitializeBeforeNavigationAsync()
        {
            return Task.CompletedTask;
        }


        /// <summary>
        /// Only null or empty input is rejected, so whitespace such as "  " passes and is
        /// forwarded. IsBusy stays true while the password page is pushed and is cleared once the
        /// navigation call returns.
        /// </summary>
        async Task Validate()
        {
            if (string.IsNullOrEmpty(Identifier))
            {
                IsIdentifierInvalidVisible = true;
            }
            else
            {
                IsBusy = true;
                IsIdentifierInvalidVisible = false;

                var parameter = new AuthenticationPasswordViewModelParameter()
                {
                    Identifier = this.Identifier,
                };

                await NavigationService.NavigateToInsideParentAsync<AuthenticationPasswordViewModel, AuthenticationPasswordViewModelParameter>(parameter);
                IsBusy = false;
            }
        }
    }
}
