/*
 * Backs the legal notice screen, giving its title and a command that opens a contact mail address;
 * the injected embedded-resources service is not stored.
 */
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.Resources;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using Dorbetor.Prileno.Framework.Xamarin.ViewModels;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Quasarel.AppDonneur.Core.ViewModels.Core;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.ViewModels
{
    public class LegalNoticeViewModel : QuasarelViewModelBase
    {
        public LegalNoticeViewModel(INavigationService navigationService,
            IEmbeddedResourcesService embeddedResourcesService, 
            ILogProvider logProvider) : base(logProvider, navigationService)
        {
        }

        public override string Title => Labels.LegalNoticeTitle;

        /// <summary>
        /// Expression-bodied, so each read creates a new Command; the mailto URI is handed to the
        /// Xamarin.Essentials Launcher, which lets the system pick the app that opens it.
        /// </summary>
        public ICommand SendMailCommand =>
            new Command(async () => await Launcher.OpenAsync("mailto://contact@bloodservice.example"));
        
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
