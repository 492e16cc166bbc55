/*
 * Code-behind for a Frame-based control whose content is defined in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quasarel.AppDonneur.Core.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ContreIndicationControl : Frame
    {
        public ContreIndicationControl()
        {
            // Builds the XAML-defined children; named elements are unset before this call.
            InitializeComponent();
        }
    }
}
