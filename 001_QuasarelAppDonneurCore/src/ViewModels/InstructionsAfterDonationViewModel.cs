/*
 * Backs the post-donation instructions screen and supplies only its title and analytics name; it
 * loads nothing, so both navigation hooks finish at once.
 */
using System.Threading.Tasks;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.Resources;
using Quasarel.AppDonneur.Core.ViewModels.Core;

namespace Quasarel.AppDonneur.Core.ViewModels
{
    public class InstructionsAfterDonationViewModel : QuasarelViewModelBase
    {
        private readonly INavigationService _navigationService;
        
        public InstructionsAfterDonationViewModel(INavigationService navigationService, 
            ILogProvider logProvider) : base(logProvider, navigationService)
        {
            _navigationService = navigationService;
        }

        /// <summary>
        /// Name used for this view in analytics, kept separate from the displayed Title.
        /// </summary>
        public override string AnalyticsViewName => "Consignes après le don";
        public override string Title => Labels.InstructionAfterDonationTitle;

        public override Task InitializeAfterNavigationAsync()
        {
            return Task.CompletedTask;
        }
        
        public override Task InitializeBeforeNavigationAsync()
        {
            return Task.CompletedTask;
        }
    }
}
