/*
 * Supplies a page model titled "Chatbot" whose initialization steps, before and after navigation,
 * both finish at once, so the page loads nothing of its own.
 */
using Dorbetor.Prileno.Framework.Xamarin.ViewModels;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using System.Threading.Tasks;

namespace Quasarel.AppDonneur.Core.ViewModels
{
    public class ChatbotViewModel : ViewModelBase
    {
        public override string Title { get => "Chatbot"; }

        public ChatbotViewModel(INavigationService navigationService,
                                ILogProvider logProvider)
        : base(logProvider, navigationService)
        {

        }

        /// <summary>
        /// Completes immediately; nothing is fetched when the page opens.
        /// </summary>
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
