/*
 * Draws a small round badge: a frame with no shadow or padding, holding one centred label. The
 * label's text and colour are bound to this control's own TextNumber and ForegroundColor.
 */
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.Controls
{
    /// <summary>
    /// A round step marker of the quiz stepper showing its number in ForegroundColor.
    /// </summary>
    public class QuizStepperControl : Frame
    {
        public static readonly BindableProperty ForegroundColorProperty = BindableProperty.Create(nameof(ForegroundColor), typeof(Color), typeof(QuizStepperControl), Color.Default);

        public static readonly BindableProperty TextNumberProperty = BindableProperty.Create(nameof(TextNumber), typeof(string), typeof(QuizStepperControl));

        public QuizStepperControl()
        {
            HasShadow = false;
            Padding = 0;
            // A corner radius of 10 on a 20 by 20 frame is half the side, which makes the frame a
            // circle. Changing the size needs the radius changed with it.
            CornerRadius = 10;
            HeightRequest = WidthRequest = 20;
            var label = new Label { FontSize = 12, HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
            label.SetBinding(Label.TextProperty, new Binding(nameof(TextNumber), source: this));
            // ForegroundColor defaults to Color.Default, which leaves the label with its default
            // text colour.
            label.SetBinding(Label.TextColorProperty, new Binding(nameof(ForegroundColor), source: this));
            Content = label;
        }

        public Color ForegroundColor { get => (Color)GetValue(ForegroundColorProperty); set => SetValue(ForegroundColorProperty, value); }

        public string TextNumber { get => (string)GetValue(TextNumberProperty); set => SetValue(TextNumberProperty, value); }
    }
}
