/*
 * Adds border and error properties to Entry. This class only stores them; nothing in it draws
 * them.
 */
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.Controls
{
    /// <summary>
    /// Entry with a border that switches to BorderErrorColor while IsBorderErrorVisible; TextError
    /// is the message shown in its place.
    /// </summary>
    public class CustomEntry : Entry
    {
        /// <summary>
        /// Color.Default unless set, while BorderErrorColor defaults to red.
        /// </summary>
        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(nameof(BorderColor), typeof(Color), typeof(CustomEntry), Color.Default);

        public static readonly BindableProperty BorderErrorColorProperty = BindableProperty.Create(nameof(BorderErrorColor), typeof(Color), typeof(CustomEntry), Color.Red);

        /// <summary>
        /// TwoWay, so a value set on the entry itself is written back to the bound source. It is
        /// false by default, which leaves the normal BorderColor in use.
        /// </summary>
        public static readonly BindableProperty IsBorderErrorVisibleProperty = BindableProperty.Create(nameof(IsBorderErrorVisible), typeof(bool), typeof(CustomEntry), false, BindingMode.TwoWay);

        public static readonly BindableProperty TextErrorProperty = BindableProperty.Create(nameof(TextError), typeof(string), typeof(CustomEntry));

        public Color BorderColor { get => (Color)GetValue(BorderColorProperty); set => SetValue(BorderColorProperty, value); }

        public Color BorderErrorColor { get => (Color)GetValue(BorderErrorColorProperty); set => SetValue(BorderErrorColorProperty, value); }

        public bool IsBorderErrorVisible { get => (bool)GetValue(IsBorderErrorVisibleProperty); set => SetValue(IsBorderErrorVisibleProperty, value); }

        /// <summary>
        /// Held as text only; showing it is left to whatever renders the entry.
        /// </summary>
        public string TextError { get => (string)GetValue(TextErrorProperty); set => SetValue(TextErrorProperty, value); }
    }
}
