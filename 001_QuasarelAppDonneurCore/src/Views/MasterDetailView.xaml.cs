/*
 * Code-behind for the app's master-detail shell page. The constructor passes the app container to
 * the base page, turns on iOS safe-area insets and then loads the XAML. The detail navigation page
 * gets a shadow effect when it appears.
 */
using System;
using Quasarel.AppDonneur.Core.Controls.Effects;
using Dorbetor.Prileno.Framework.Xamarin.Views;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Application = Xamarin.Forms.Application;

namespace Quasarel.AppDonneur.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MasterDetailView : MasterDetailPage<
        ViewModels.MasterDetailViewModel,
        Controls.RootViewControl>
    {
        public MasterDetailView()
            : base(App.Container)
        {
            // Keeps page content out of the iOS status bar and notch areas.
            this.On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
            InitializeComponent();
        }

        #region base

        /// <summary>
        /// when View is attached, execute this
        /// </summary>
        public override void OnViewModelAttached()
        {
        }

        #endregion //base

        void DetailsNavPage_Appearing(object sender, EventArgs e)
        {
            // A zero radius with a -5 horizontal offset gives a hard shadow along the detail
            // page's left edge.
            detailsNavPage.Effects.Add(new ShadowEffect { Radius = 0, DistanceX = -5, DistanceY = 0, Color = (Color)Application.Current.Resources["GreySeparator"] });
        }

    }
}
