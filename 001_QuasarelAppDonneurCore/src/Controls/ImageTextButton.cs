/*
 * Builds a frame whose content is a stack holding an image and a label, and runs the bound command
 * when the frame is tapped. The inner views do not use their own properties. Each is bound to one
 * of this control's properties, so setting Text, ImageSource or a style on the button updates the
 * matching child. The three Style properties reach the image, the label and the stack separately,
 * so each part can be styled on its own.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.Controls
{
    /// <summary>
    /// A framed image and text, styled by ImageStyle, LabelStyle and ContentStackLayoutStyle; a tap
    /// runs Command.
    /// </summary>
    public class ImageTextButton : Frame
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(ImageTextButton));

        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(ImageTextButton));

        public static readonly BindableProperty ImageSourceProperty = BindableProperty.Create(nameof(ImageSource), typeof(ImageSource), typeof(ImageTextButton));

        public static readonly BindableProperty LabelStyleProperty = BindableProperty.Create(nameof(LabelStyle), typeof(Style), typeof(ImageTextButton));

        public static readonly BindableProperty ImageStyleProperty = BindableProperty.Create(nameof(ImageStyle), typeof(Style), typeof(ImageTextButton));

        public static readonly BindableProperty ContentStackLayoutStyleProperty = BindableProperty.Create(nameof(ContentStackLayoutStyle), typeof(Style), typeof(ImageTextButton));

        public ImageTextButton()
        {
            var image = new Image();
            // The bindings name this control as their source, so they keep working whatever
            // BindingContext the button inherits from its page.
            image.SetBinding(Image.SourceProperty, new Binding(nameof(ImageSource), source: this));
            // StyleProperty is the one every VisualElement inherits, so this same field serves the
            // image, the label and the layout, each bound to its own style property.
            image.SetBinding(StyleProperty, new Binding(nameof(ImageStyle), source: this));
            var label = new Label { VerticalOptions = LayoutOptions.Center };
            label.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));
            label.SetBinding(StyleProperty, new Binding(nameof(LabelStyle), source: this));
            // Without a ContentStackLayoutStyle, the StackLayout's default vertical orientation
            // puts the image above the label. A style can change the orientation and the spacing.
            var layout = new StackLayout { Children = { image, label } };
            layout.SetBinding(StyleProperty, new Binding(nameof(ContentStackLayoutStyle), source: this));
            Content = layout;
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() =>
            {
                // An unset Command makes the tap do nothing. CanExecute is checked with a null
                // parameter before Execute, and the command's parameter is always null.
                if (Command?.CanExecute(null) == true)
                    Command.Execute(null);
            }) });
        }

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }

        public ICommand Command { get => (ICommand)GetValue(CommandProperty); set => SetValue(CommandProperty, value); }

        public ImageSource ImageSource { get => (ImageSource)GetValue(ImageSourceProperty); set => SetValue(ImageSourceProperty, value); }

        public Style LabelStyle { get => (Style)GetValue(LabelStyleProperty); set => SetValue(LabelStyleProperty, value); }

        public Style ImageStyle { get => (Style)GetValue(ImageStyleProperty); set => SetValue(ImageStyleProperty, value); }

        public Style ContentStackLayoutStyle { get => (Style)GetValue(ContentStackLayoutStyleProperty); set => SetValue(ContentStackLayoutStyleProperty, value); }
    }
}
