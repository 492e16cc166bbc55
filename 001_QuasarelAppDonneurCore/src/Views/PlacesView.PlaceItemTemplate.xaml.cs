/*
 * Builds in code the item template for a list of places: a rounded frame holding the place's name
 * and an underlined, translated appointment link. Tapping the link runs AppointmentCommand from
 * listCollectEvt's binding context with the tapped item. Styles and colours come from
 * FindStaticResource.
 */
using SkiaSharp;
using Dorbetor.Prileno.Framework.Xamarin.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quasarel.AppDonneur.Core.Views
{
    public partial class PlacesView
    {
        /// <summary>
        /// The getter creates a new DataTemplate on each access; LoadPlaceItem runs once per
        /// rendered item.
        /// </summary>
        private DataTemplate PlaceItemTemplate => new DataTemplate(LoadPlaceItem);

        private object LoadPlaceItem()
        {
            var nameLabel = new Label
            {
                Style = (Style)FindStaticResource("LabelNormalMidnightBlue")
            };
            nameLabel.SetBinding(Label.TextProperty, new Binding("Name"));

            var appointmentTap = new TapGestureRecognizer();
            // Bound through listCollectEvt, so the command resolves on the list's context rather
            // than the item's place.
            appointmentTap.SetBinding(TapGestureRecognizer.CommandProperty,
                new Binding("BindingContext.AppointmentCommand", source: listCollectEvt));
            // The "." path passes the whole item as the command parameter.
            appointmentTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

            var appointmentLabel = new Label
            {
                Text = (string)((IMarkupExtension)new TranslateExtension { Text = "PlaceTakeAppointment" }).ProvideValue(null),
                Style = (Style)FindStaticResource("LabelNormalBoldMidnightBlue"),
                TextDecorations = TextDecorations.Underline
            };
            appointmentLabel.GestureRecognizers.Add(appointmentTap);

            var stack = new StackLayout();
            stack.Children.Add(nameLabel);
            stack.Children.Add(appointmentLabel);

            var frame = new Frame
            {
                Style = (Style)FindStaticResource("FrameStyleBase"),
                CornerRadius = 20f,
                BorderColor = (Color)FindStaticResource("GreySeparator"),
                Content = stack
            };
            return frame;
        }

        private object FindStaticResource(string key)
        {
            // Page resources win over application resources; a key found in neither returns null.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            return null;
        }
    }
}
