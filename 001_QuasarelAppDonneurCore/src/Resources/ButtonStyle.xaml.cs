/*
 * Code-behind for a XAML-compiled resource dictionary that loads its markup-defined entries on
 * construction.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quasarel.AppDonneur.Core.Resources
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ButtonStyle : ResourceDictionary
    {
        public ButtonStyle()
        {
            // Without this call, the dictionary's entries declared in XAML would not be loaded.
            InitializeComponent();
        }
    }
}
