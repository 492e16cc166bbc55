/*
 * Code-behind for a second resource dictionary, also compiled from XAML at build time.
 */
namespace Quasarel.AppDonneur.Core.Resources
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NavigationBarStyle : ResourceDictionary
    {
        /// <summary>
        /// The XAML-declared entries exist only once InitializeComponent has run here.
        /// </summary>
        public NavigationBarStyle() => this.InitializeComponent();
    }
}
