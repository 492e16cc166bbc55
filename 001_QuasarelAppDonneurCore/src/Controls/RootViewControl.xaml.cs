/*
 * A root layout grid that swaps a single content view in and out and shows a shadowed navigation
 * bar that can be hidden.
 */
using Quasarel.AppDonneur.Core.Controls.Effects;
using Dorbetor.Prileno.Framework.Xamarin.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quasarel.AppDonneur.Core.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RootViewControl : Grid, IRootViewControl
    {
        public RootViewControl()
        {
            InitializeComponent();

            // The negative DistanceX casts the shadow to the left; the GreySeparator key must
            // already exist in the application resources.
            this.NavigationBar.Effects.Add(new ShadowEffect()
            {
                Radius = 0,
                DistanceX = -5,
                DistanceY = 0,
                Elevation = 5,
                Color = (Color)Application.Current.Resources["GreySeparator"],
            });
        }

        public void SetContent(View view)
        {
            // Clearing first means each call replaces the previous view instead of stacking it.
            this.ViewContent.Children.Clear();
            this.ViewContent.Children.Add(view);
        }

        public void SetHasNavigationBar(bool value)
            => this.NavigationBar.IsVisible = value;
    }
}
