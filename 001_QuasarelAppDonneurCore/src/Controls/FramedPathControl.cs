/*
 * Draws a vector geometry inside a frame by holding one Path as the frame's content and forwarding
 * five bindable properties to it. Each property's change callback writes the new value straight
 * onto the private Path, so the values only take effect there. Reading a property returns the
 * stored bindable value, not the Path's own value.
 */
using Xamarin.Forms;
using Xamarin.Forms.Shapes;

namespace Quasarel.AppDonneur.Core.Controls
{
    /// <summary>
    /// A vector path in a frame, clickable like FramedIconControl.
    /// </summary>
    public class FramedPathControl : FramedIconControl
    {
        /// <summary>
        /// The callback hands the same Geometry instance to the Path rather than a copy.
        /// </summary>
        public static readonly BindableProperty PathDataProperty = BindableProperty.Create(nameof(PathData), typeof(Geometry), typeof(FramedPathControl),
            propertyChanged: (b, o, n) => ((FramedPathControl)b)._path.Data = (Geometry)n);

        /// <summary>
        /// Change callbacks run only when the value changes. With the Color.Default default, the
        /// Path keeps its own Fill until PathFill is first set. Each change wraps the colour in a
        /// new SolidColorBrush.
        /// </summary>
        public static readonly BindableProperty PathFillProperty = BindableProperty.Create(nameof(PathFill), typeof(Color), typeof(FramedPathControl), Color.Default,
            propertyChanged: (b, o, n) => ((FramedPathControl)b)._path.Fill = new SolidColorBrush((Color)n));

        public static readonly BindableProperty PathStrokeProperty = BindableProperty.Create(nameof(PathStroke), typeof(Color), typeof(FramedPathControl), Color.Default,
            propertyChanged: (b, o, n) => ((FramedPathControl)b)._path.Stroke = new SolidColorBrush((Color)n));

        /// <summary>
        /// Scale and TranslationX act on the Path inside the frame, so the shape can be enlarged or
        /// shifted without resizing the frame. The defaults of 1 and 0 leave it untouched.
        /// </summary>
        public static readonly BindableProperty PathScaleProperty = BindableProperty.Create(nameof(PathScale), typeof(double), typeof(FramedPathControl), 1d,
            propertyChanged: (b, o, n) => ((FramedPathControl)b)._path.Scale = (double)n);

        public static readonly BindableProperty PathTranslationXProperty = BindableProperty.Create(nameof(PathTranslationX), typeof(double), typeof(FramedPathControl), 0d,
            propertyChanged: (b, o, n) => ((FramedPathControl)b)._path.TranslationX = (double)n);

        private readonly Path _path = new Path { HorizontalOptions = LayoutOptions.Center, VerticalOptions = LayoutOptions.Center };

        public FramedPathControl()
        {
            // With no padding, the centred Path is laid out against the whole frame.
            Padding = 0;
            Content = _path;
        }

        public Geometry PathData { get => (Geometry)GetValue(PathDataProperty); set => SetValue(PathDataProperty, value); }

        public Color PathFill { get => (Color)GetValue(PathFillProperty); set => SetValue(PathFillProperty, value); }

        public Color PathStroke { get => (Color)GetValue(PathStrokeProperty); set => SetValue(PathStrokeProperty, value); }

        public double PathScale { get => (double)GetValue(PathScaleProperty); set => SetValue(PathScaleProperty, value); }

        public double PathTranslationX { get => (double)GetValue(PathTranslationXProperty); set => SetValue(PathTranslationXProperty, value); }
    }
}
