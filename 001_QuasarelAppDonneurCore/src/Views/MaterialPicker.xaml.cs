/*
 * A content view holding a picker and a title label; the second constructor binds the picker to a
 * Field.
 */
using Quasarel.AppDonneur.Core.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Quasarel.AppDonneur.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MaterialPicker : ContentView
    {

        public MaterialPicker()
        {
            InitializeComponent();
        }

        public MaterialPicker(Field field)
        {
            InitializeComponent();

            Picker.BindingContext = field;
            // The label's text is copied once here, so later changes to Picker.Title do not update
            // it.
            TitleLabel.Text = Picker.Title;
        }
       
    }
}
