/*
 * Shows one FAQ question, taken directly from the navigation parameter or loaded by id through the
 * FAQ service when only the id is given. Loading happens after navigation while IsBusy is set. Any
 * failure, including a parameter with neither value, is logged and shown as a generic error popup,
 * and Question stays unset. A back command returns to the previous page when the navigation stack
 * allows it.
 */
using Quasarel.AppDonneur.Core.Entities.EzPlateformObject;
using Quasarel.AppDonneur.Core.Extensions;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Models.Parameters;
using Quasarel.AppDonneur.Core.Resources;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.ViewModels.Core;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

#pragma warning disable CS0618 // Type or member is obsolete

namespace Quasarel.AppDonneur.Core.ViewModels
{
    public class FAQQuestionDetailsViewModel : QuasarelViewModelBase<FAQQuestionDetailsViewModelParameter>
    {
        private readonly IPopupService _popupService;
        private readonly INavigationService _navigationService;
        private readonly IFAQService _FAQService;

        public override string Title => Labels.FAQTitle;

        public override string AnalyticsViewName => "FAQ détail question";

        public FAQQuestionDetailsViewModel(INavigationService navigationService, ILogProvider logProvider, IPopupService popupService, IFAQService fAQService)
            : base(logProvider, navigationService)
        {
            _navigationService = navigationService;
            _popupService = popupService;
            _FAQService = fAQService;
        }

        private FaqQuestion _question;
        public FaqQuestion Question
        {
            get => _question;
            set
            {
                SetProperty(ref _question, value);
            }
        }

        public override async Task InitializeAfterNavigationAsync()
        {
            IsBusy = true;

            try
            {
                // A ready question object takes precedence over the id, so no service call is made
                // when both are present.
                if (Parameter?.Question != null)
                {
                    Question = Parameter.Question;
                }
                else if (!string.IsNullOrEmpty(Parameter.Id_Question))
                {
                    // Chargement de la question
                    EZFAQQuestion questionEntity = await _FAQService.GetQuestionById(Parameter.Id_Question);
                    // The loaded entity is wrapped in FaqQuestion before being exposed to the
                    // view.
                    Question = new FaqQuestion(questionEntity);
                }
                else
                {
                    // Reached when neither input is present; the catch below logs the exception
                    // and shows the error popup. A null Parameter fails earlier, on the
                    // Id_Question test, and ends in the same catch.
                    throw new ArgumentNullException("One of two paramterers must be given !");
                }
            }
            catch (Exception ex)
            {
                Logger.Log(Dorbetor.Prileno.Framework.Xamarin.Models.LogLevel.Error, null, ex);

                await _popupService.ShowPopup(Labels.Error, Labels.ErrorMessage);
            }
            finally
            {
                IsBusy = false;
            }
        }

        public override Task InitializeBeforeNavigationAsync()
        {
            return Task.CompletedTask;
        }

        public async Task OnBackPressed()
        {
            try
            {
                // Going back only when the stack has a previous page makes the command do nothing
                // on a root page.
                if (NavigationService.CanGoBack)
                {
                    await NavigationService.GoBackAsync();
                }
            }
            catch (Exception ex)
            {
                Logger.Log(Dorbetor.Prileno.Framework.Xamarin.Models.LogLevel.Error, null, ex);

                await _popupService.ShowPopup(Labels.Error, Labels.ErrorMessage);
            }
        }

        public ICommand OnBackCommand
        {
            // Each read builds a new Command that forwards to OnBackPressed.
            get => new Command(async () => await OnBackPressed());
        }
    }
}
