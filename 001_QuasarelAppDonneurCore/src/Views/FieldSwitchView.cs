/*
 * Shows a form field as its title beside a switch. The view's IsToggled binds two-way to the
 * field's IsToggled, and the inner Switch binds two-way to the view's IsToggled. A tap therefore
 * reaches the field, and a change on the field reaches the switch.
 */
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.Views
{
    /// <summary>
    /// Form view of a FieldSwitch (its binding context): the field title beside a switch bound to
    /// the field's IsToggled.
    /// </summary>
    public class FieldSwitchView : ContentView
    {
        /// <summary>
        /// Starts at false. TwoWay is also the default mode for bindings set on it from XAML.
        /// </summary>
        public static readonly BindableProperty IsToggledProperty = BindableProperty.Create(nameof(IsToggled), typeof(bool), typeof(FieldSwitchView), false, BindingMode.TwoWay);

        public FieldSwitchView()
        {
            // The binding has no source, so it reads IsToggled from the BindingContext.
            SetBinding(IsToggledProperty, new Binding("IsToggled", BindingMode.TwoWay));
            var title = new Label { VerticalOptions = LayoutOptions.Center, HorizontalOptions = LayoutOptions.FillAndExpand };
            title.SetDynamicResource(StyleProperty, "LabelFormFieldTitle");
            title.SetBinding(Label.TextProperty, "Title");
            var toggle = new Switch { VerticalOptions = LayoutOptions.Center };
            // The source is this view, not the field, so the switch goes through the view's own
            // property.
            toggle.SetBinding(Switch.IsToggledProperty, new Binding(nameof(IsToggled), BindingMode.TwoWay, source: this));
            Content = new StackLayout { Orientation = StackOrientation.Horizontal, Margin = new Thickness(0, 20, 0, 0), Children = { title, toggle } };
        }

        public bool IsToggled { get => (bool)GetValue(IsToggledProperty); set => SetValue(IsToggledProperty, value); }
    }
}
