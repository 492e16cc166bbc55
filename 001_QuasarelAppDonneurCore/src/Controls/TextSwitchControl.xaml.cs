/*
 * Exposes a label text, an optional description and a toggle state as bindable properties on a
 * stack layout. Each property's change callback copies the new value onto the matching XAML
 * element (lblText, lblDescription, switchControl). Toggling the switch writes back into
 * IsToogled, so bindings see the user's choice.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quasarel.AppDonneur.Core.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TextSwitchControl : StackLayout
    {
        /// <summary>
        /// Defaults to null and binds two-way unless a binding says otherwise; TextChanged pushes
        /// each change to lblText.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(TextSwitchControl), null, BindingMode.TwoWay, null, TextChanged);

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        private static void TextChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (oldValue == newValue) return;
            if (!(bindable is TextSwitchControl textSwitchControl)) return;
            // A null new value fails this pattern, so setting Text to null leaves the previous
            // label text in place.
            if (!(newValue is string text)) return;

            textSwitchControl.lblText.Text = text;
        }


        public static readonly BindableProperty DescriptionProperty = BindableProperty.Create(nameof(Description), typeof(string), typeof(TextSwitchControl), null, BindingMode.TwoWay, null, DescriptionChanged);

        public string Description
        {
            get { return (string)GetValue(DescriptionProperty); }
            set { SetValue(DescriptionProperty, value); }
        }

        private static void DescriptionChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (oldValue == newValue) return;
            if (!(bindable is TextSwitchControl textSwitchControl)) return;
            string text = newValue as string;

            // A null or empty description hides the label so it takes no space; any other text
            // shows it.
            if (string.IsNullOrEmpty(text))
            {
                textSwitchControl.lblDescription.IsVisible = false;
            }
            else
            {
                textSwitchControl.lblDescription.IsVisible = true;
            }
            textSwitchControl.lblDescription.Text = text;
        }



        public static readonly BindableProperty IsToogledProperty = BindableProperty.Create(nameof(IsToogled), typeof(bool), typeof(TextSwitchControl), false, BindingMode.TwoWay, null, IsToogledChanged);

        public bool IsToogled
        {
            get { return (bool)GetValue(IsToogledProperty); }
            set { SetValue(IsToogledProperty, value); }
        }

        private static void IsToogledChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (oldValue == newValue) return;
            if (!(bindable is TextSwitchControl textSwitchControl)) return;
            if (!(newValue is bool toogled)) return;

            textSwitchControl.switchControl.IsToggled = toogled;
        }

        public TextSwitchControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Setting IsToogled fires IsToogledChanged, which sets switchControl.IsToggled to the
        /// value it already holds. An unchanged bindable value raises no further change, so the
        /// round trip stops there.
        /// </summary>
        private void Switch_Toggled(object sender, ToggledEventArgs e)
        {
            IsToogled = e.Value;
        }
    }
}
