/*
 * Code-behind for a Xamarin.Forms page bound to MakeAnAppointmentListViewModel; it keeps content
 * inside the iOS safe area and clears the appointment list's selection after every pick.
 */
using Quasarel.AppDonneur.Core.ViewModels;
using Dorbetor.Prileno.Framework.Xamarin.Views;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace Quasarel.AppDonneur.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MakeAnAppointmentListView : ViewBase<MakeAnAppointmentListViewModel,
    Controls.RootViewControl>
    {
        public MakeAnAppointmentListView()
        {
            On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
            InitializeComponent();

            // Subscribed after InitializeComponent, because that call assigns the
            // ListViewNextAppointment field from the XAML.
            ListViewNextAppointment.ItemSelected += ListViewNextAppointment_ItemSelected;
        }

        private void ListViewNextAppointment_ItemSelected(object sender,
                                                          SelectedItemChangedEventArgs e)
        {
            // ItemSelected fires only when the selection changes, so clearing it lets the same row
            // raise the event again when tapped.
            ListViewNextAppointment.SelectedItem = null;
        }
    }
}
