/*
 * Backs a resource dictionary declared in XAML, whose markup is compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace Quasarel.AppDonneur.Core.Resources
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LabelStyle : Xamarin.Forms.ResourceDictionary
    {
        public LabelStyle()
        {
            // Loads the resources declared in the XAML; without this call the dictionary stays
            // empty.
            InitializeComponent();
        }
    }
}
