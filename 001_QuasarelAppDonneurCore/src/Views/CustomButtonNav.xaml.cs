/*
 * A Xamarin.Forms content view that acts as a tappable navigation button, with Command and Text as
 * bindable properties. Setting Command rebuilds the view's tap handling so a tap runs the new
 * command. Setting Text copies the string into the ButtonLabel element declared in the XAML.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quasarel.AppDonneur.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomButtonNav : ContentView
    {
        /// <summary>
        /// Changes reach TappedCommandProperty_Changed, which turns the command into a tap
        /// recognizer on the whole view.
        /// </summary>
        public static BindableProperty CommandProperty = BindableProperty.Create(
            propertyName: nameof(Command),
            returnType: typeof(ICommand),
            declaringType: typeof(CustomButtonNav),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay,
            validateValue: null,
            propertyChanged: TappedCommandProperty_Changed,
            propertyChanging: null,
            coerceValue: null,
            defaultValueCreator: null);

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        private static void TappedCommandProperty_Changed(BindableObject bindable, object oldValue, object newValue)
        {
            var customButtonNav = bindable as CustomButtonNav;
            var command = newValue as ICommand;
            // Clearing first keeps a single tap recognizer, so a replaced command stops firing. A
            // null or non-command value still adds a recognizer whose Command is null, so a tap
            // does nothing.
            customButtonNav.GestureRecognizers.Clear();
            customButtonNav.GestureRecognizers.Add(new TapGestureRecognizer { Command = command });
        }

        public static BindableProperty TextProperty = BindableProperty.Create(
            propertyName: nameof(Text),
            returnType: typeof(string),
            declaringType: typeof(CustomButtonNav),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay,
            validateValue: null,
            propertyChanged: TextProperty_Changed,
            propertyChanging: null,
            coerceValue: null,
            defaultValueCreator: null);

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        private static void TextProperty_Changed(BindableObject bindable, object oldValue, object newValue)
        {
            var customButtonNav = bindable as CustomButtonNav;
            var text = newValue as string;
            // A null value clears the label's text.
            customButtonNav.ButtonLabel.Text = text;
        }

        public CustomButtonNav()
        {
            InitializeComponent();
        }
    }
}
