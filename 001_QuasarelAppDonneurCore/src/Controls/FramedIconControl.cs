/*
 * A Frame holding a single centered Image whose source, size and aspect are bound to this
 * control's own properties, with a tap recognizer on the frame. A tap first raises the Clicked
 * event and then runs ClickedCommand, so plain event handlers and command bindings can both be
 * used on the same control.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.Controls
{
    /// <summary>
    /// An icon in a frame; a tap raises Clicked and runs ClickedCommand with ClickedCommandParameter.
    /// </summary>
    public class FramedIconControl : Frame
    {
        public static readonly BindableProperty ImageSourceProperty = BindableProperty.Create(nameof(ImageSource), typeof(ImageSource), typeof(FramedIconControl));

        /// <summary>
        /// -1 is the Xamarin.Forms value for no size request, so by default the image sizes itself.
        /// </summary>
        public static readonly BindableProperty ImageHeightRequestProperty = BindableProperty.Create(nameof(ImageHeightRequest), typeof(double), typeof(FramedIconControl), -1d);

        public static readonly BindableProperty ImageWidthRequestProperty = BindableProperty.Create(nameof(ImageWidthRequest), typeof(double), typeof(FramedIconControl), -1d);

        /// <summary>
        /// AspectFit keeps the whole image visible within its bounds.
        /// </summary>
        public static readonly BindableProperty ImageAspectProperty = BindableProperty.Create(nameof(ImageAspect), typeof(Aspect), typeof(FramedIconControl), Aspect.AspectFit);

        public static readonly BindableProperty ClickedCommandProperty = BindableProperty.Create(nameof(ClickedCommand), typeof(ICommand), typeof(FramedIconControl));

        /// <summary>
        /// Passed both to CanExecute and to Execute.
        /// </summary>
        public static readonly BindableProperty ClickedCommandParameterProperty = BindableProperty.Create(nameof(ClickedCommandParameter), typeof(object), typeof(FramedIconControl));

        public FramedIconControl()
        {
            var image = new Image { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };
            image.SetBinding(Image.SourceProperty, new Binding(nameof(ImageSource), source: this));
            image.SetBinding(HeightRequestProperty, new Binding(nameof(ImageHeightRequest), source: this));
            image.SetBinding(WidthRequestProperty, new Binding(nameof(ImageWidthRequest), source: this));
            image.SetBinding(Image.AspectProperty, new Binding(nameof(ImageAspect), source: this));
            Content = image;
            // The recognizer sits on the frame, so the padding around the image responds to taps
            // too.
            GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() =>
            {
                Clicked?.Invoke(this, EventArgs.Empty);
                // The command runs only when it is set and its CanExecute returns true for the
                // parameter.
                if (ClickedCommand?.CanExecute(ClickedCommandParameter) == true)
                    ClickedCommand.Execute(ClickedCommandParameter);
            }) });
        }

        /// <summary>
        /// Raised on every tap, before the command and whether or not the command can run.
        /// </summary>
        public event EventHandler Clicked;

        public ImageSource ImageSource { get => (ImageSource)GetValue(ImageSourceProperty); set => SetValue(ImageSourceProperty, value); }

        public double ImageHeightRequest { get => (double)GetValue(ImageHeightRequestProperty); set => SetValue(ImageHeightRequestProperty, value); }

        public double ImageWidthRequest { get => (double)GetValue(ImageWidthRequestProperty); set => SetValue(ImageWidthRequestProperty, value); }

        public Aspect ImageAspect { get => (Aspect)GetValue(ImageAspectProperty); set => SetValue(ImageAspectProperty, value); }

        public ICommand ClickedCommand { get => (ICommand)GetValue(ClickedCommandProperty); set => SetValue(ClickedCommandProperty, value); }

        public object ClickedCommandParameter { get => GetValue(ClickedCommandParameterProperty); set => SetValue(ClickedCommandParameterProperty, value); }
    }
}
