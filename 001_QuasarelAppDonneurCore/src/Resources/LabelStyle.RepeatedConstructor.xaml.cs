/*
 * Code-behind for a resource dictionary whose XAML is compiled at build time.
 */
namespace Quasarel.AppDonneur.Core.Resources
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LabelStyle : ResourceDictionary
    {
        /// <summary>
        /// Fills the dictionary with the entries declared in its XAML.
        /// </summary>
        public LabelStyle() => this.InitializeComponent();
    }
}
