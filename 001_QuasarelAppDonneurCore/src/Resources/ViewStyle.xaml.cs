/*
 * Code-behind for a XAML resource dictionary, with its markup compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quasarel.AppDonneur.Core.Resources
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ViewStyle : ResourceDictionary
    {
        public ViewStyle()
        {
            // Loads the resources declared in the paired XAML; without this call the dictionary
            // stays empty.
            InitializeComponent();
        }
    }
}
