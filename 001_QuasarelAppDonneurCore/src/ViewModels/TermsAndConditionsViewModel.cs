/*
 * Serves the terms and conditions page as HTML built from an embedded resource. Each read of
 * WebViewSource loads the file again and fills its triple-brace placeholders with a platform asset
 * root, font sizes and a margin. It then returns a new HtmlWebViewSource.
 */
using Quasarel.AppDonneur.Core.Services.Contracts;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using Dorbetor.Prileno.Framework.Xamarin.ViewModels;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.ViewModels
{
    /// <summary>
    /// ViewModel pour l'affichage des conditions d'utilisation du service
    /// </summary>
    public class TermsAndConditionsViewModel : ViewModelBase
    {
        private readonly IEmbeddedResourcesService _embeddedResourcesService;

        /// <summary>
        /// Starts with empty HTML and is replaced on every get of WebViewSource, so it only keeps
        /// the last built source.
        /// </summary>
        private HtmlWebViewSource m_WebViewSource = new HtmlWebViewSource { Html = string.Empty };

        public TermsAndConditionsViewModel(ILogProvider logProvider,
            INavigationService navigationService,
            IEmbeddedResourcesService embeddedResourcesService)
            : base(logProvider, navigationService)
        {
            _embeddedResourcesService = embeddedResourcesService;
        }

        #region Public Properties

        /// <summary>
        /// Titre de l'ecran
        /// </summary>
        public override string Title => Resources.Labels.TermsAndConditionsTitle;

        public HtmlWebViewSource WebViewSource
        {
            get
            {
                var resourceName = "Quasarel.AppDonneur.Core.Assets.TermsAndConditions.terms_and_conditions.html";
                var htmlContent = _embeddedResourcesService.GetFileContent(resourceName);

                var assetsRoot = string.Empty;

                // Only Android gets a non-empty asset root; on iOS, UWP and any other platform the
                // placeholder is replaced by an empty string.
                switch (Device.RuntimePlatform)
                {
                    case Device.Android:
                        assetsRoot = "file:///android_asset/";
                        break;
                    case Device.iOS:
                        assetsRoot = string.Empty;
                        break;
                    case Device.UWP:
                        assetsRoot = string.Empty;
                        break;
                }

                decimal titleFontSize = 20;
                decimal h1FontSize = 16;
                decimal h2FontSize = 14;
                decimal paragraphFontSize = 12;
                decimal bodyMargin = 20;

                // iOS values are tripled: title 20 becomes 60, h1 48, h2 42, paragraph 36 and
                // margin 60.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    titleFontSize *= 3;
                    h1FontSize *= 3;
                    h2FontSize *= 3;
                    paragraphFontSize *= 3;
                    bodyMargin *= 3;
                }

                // Replace substitutes every occurrence of each token, and a token missing from the
                // HTML leaves the content unchanged. The decimals stay whole numbers, so ToString
                // yields plain digits such as 20 or 60.
                htmlContent = htmlContent.Replace("{{{ASSETS_ROOT}}}", assetsRoot);
                htmlContent = htmlContent.Replace("{{{TITLE_FONT_SIZE}}}", titleFontSize.ToString());
                htmlContent = htmlContent.Replace("{{{H1_FONT_SIZE}}}", h1FontSize.ToString());
                htmlContent = htmlContent.Replace("{{{H2_FONT_SIZE}}}", h2FontSize.ToString());
                htmlContent = htmlContent.Replace("{{{P_FONT_SIZE}}}", paragraphFontSize.ToString());
                htmlContent = htmlContent.Replace("{{{BODY_MARGIN}}}", bodyMargin.ToString());

                m_WebViewSource = new HtmlWebViewSource { Html = htmlContent };

                return m_WebViewSource;
            }
        }

        #endregion

        #region Inherited methods

        public override Task InitializeAfterNavigationAsync() => Task.CompletedTask;

        public override Task InitializeBeforeNavigationAsync() => Task.CompletedTask;

        #endregion
    }
}
