/*
 * Code-behind for the contraindication page, tied to ContraindicationViewModel with a
 * RootViewControl root and compiled from XAML; it keeps content inside the iOS safe area and
 * leaves appearing and view-model attachment to ViewBase.
 */
namespace Quasarel.AppDonneur.Core.Views
{
    using Quasarel.AppDonneur.Core.Controls;
    using Quasarel.AppDonneur.Core.ViewModels;
    using Dorbetor.Prileno.Framework.Xamarin.Views;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    using iOSPage = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;
    using Xamarin.Forms.PlatformConfiguration;
    using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

    /// <summary>
    /// View associée à un objet de type <see cref="ContraindicationViewModel"/>
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContraindicationView :
        ViewBase<ViewModels.ContraindicationViewModel, RootViewControl>
    {
        #region   Constructeurs

        /// <summary>
        /// Constructeur par défaut
        /// </summary>
        public ContraindicationView()
        {
            // Keeps the page content clear of the iOS notch and home indicator; this iOS-specific
            // setting does nothing on other platforms.
            this.On<iOS>().SetUseSafeArea(true);
            this.InitializeComponent();
        }
        #endregion    Constructeurs

        #region Méthodes

        /// <inheritdoc/>
        protected override void OnAppearing()
        {
            // Only forwards to ViewBase, so its appearing behaviour still runs.
            base.OnAppearing();


        }

      

        /// <inheritdoc/>
        public override void OnViewModelAttached()
        {
            // Only forwards to ViewBase's attachment handling.
            base.OnViewModelAttached();
            
        }
        #endregion    Méthodes
    }
}
