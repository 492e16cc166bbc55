/*
 * Builds, in code, the row shown for each place in a list: a rounded white card holding the
 * opening hours, a lock icon for private places and the donation types offered. Styles and colours
 * come through GetStaticResource, and the layout is made by LoadDataTemplate, which returns it
 * wrapped in a ViewCell. All text and visibility come from bindings on the row's data item.
 */
namespace Quasarel.AppDonneur.Core.Views {
	using System.Collections.Generic;
	using Quasarel.AppDonneur.Core.Controls;
	using Xamarin.Forms;
	
	public partial class PlacesView : Xamarin.Forms.ContentView {
		
		/// <summary>
		/// Looks in this view's own resources first, then in the application's. A key defined in
		/// both resolves to the local value, and a key found in neither throws rather than
		/// returning null.
		/// </summary>
		private object GetStaticResource(string key) {
			if (Resources != null && Resources.TryGetValue(key, out var value))
				return value;
			if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
				return value;
			throw new KeyNotFoundException("Resource '" + key + "' not found.");
		}
		
		/// <summary>
		/// Each call builds a new, independent element tree, so no controls are shared between
		/// rows.
		/// </summary>
		private object LoadDataTemplate() {
			var frame = new Frame();
			frame.Style = (Style)GetStaticResource("FrameStyleBase");
			frame.BackgroundColor = Color.White;
			frame.CornerRadius = 20f;
			// The cast unboxes the resource, so the "GreySeparator" entry must be a Color or an
			// InvalidCastException is thrown.
			frame.BorderColor = (Color)GetStaticResource("GreySeparator");
			frame.Padding = new Thickness(20, 10, 10, 10);
			frame.Margin = new Thickness(20, 20, 20, 0);
			
			var content = new StackLayout();
			content.Spacing = 5;
			
			var header = new Grid();
			// The star column takes the width left over after the Auto column is sized to the
			// 25-unit icon. The hours label fills the left while the lock stays pinned to the
			// right edge.
			header.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });
			header.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("Auto") });
			
			var hoursLabel = new Label();
			hoursLabel.SetBinding(Label.TextProperty, "Horaires");
			hoursLabel.Style = (Style)GetStaticResource("LabelNormal");
			header.Children.Add(hoursLabel);
			
			var privateIcon = new SvgControl();
			// The lock shows only when the item's IsPrivate value is true.
			privateIcon.SetBinding(VisualElement.IsVisibleProperty, "IsPrivate");
			privateIcon.HeightRequest = 25;
			privateIcon.WidthRequest = 25;
			privateIcon.SetValue(SvgControl.EmbeddedResourcePathProperty, "Quasarel.AppDonneur.Core.Assets.Svg.lock_red.svg");
			Grid.SetColumn(privateIcon, 1);
			header.Children.Add(privateIcon);
			content.Children.Add(header);
			
			var donationTypes = new StackLayout();
			Grid.SetColumnSpan(donationTypes, 2);
			Grid.SetRow(donationTypes, 2);
			donationTypes.Orientation = StackOrientation.Horizontal;
			donationTypes.HorizontalOptions = LayoutOptions.Fill;
			
			var bloodIcon = new Image();
			bloodIcon.WidthRequest = 20;
			bloodIcon.HeightRequest = 20;
			bloodIcon.Source = (ImageSource)new ImageSourceConverter().ConvertFromInvariantString("ic_blood");
			// Each icon and its label bind to the same flag on the item's Place, so a pair appears
			// or disappears together. Invisible children take no room in the horizontal stack, so
			// the remaining pairs close up.
			bloodIcon.SetBinding(VisualElement.IsVisibleProperty, "Place.GiveBlood");
			donationTypes.Children.Add(bloodIcon);
			
			var bloodLabel = new Label();
			bloodLabel.Text = "Sang";
			bloodLabel.SetBinding(VisualElement.IsVisibleProperty, "Place.GiveBlood");
			// The right margin of 10 separates this pair from the next one. The platelet label,
			// which comes last, has no margin.
			bloodLabel.Margin = new Thickness(0, 0, 10, 0);
			bloodLabel.VerticalOptions = LayoutOptions.Center;
			bloodLabel.Style = (Style)GetStaticResource("LabelNormal");
			donationTypes.Children.Add(bloodLabel);
			
			var plasmaIcon = new Image();
			plasmaIcon.WidthRequest = 20;
			plasmaIcon.HeightRequest = 20;
			plasmaIcon.Source = (ImageSource)new ImageSourceConverter().ConvertFromInvariantString("ic_plasma");
			plasmaIcon.SetBinding(VisualElement.IsVisibleProperty, "Place.GivePlasma");
			donationTypes.Children.Add(plasmaIcon);
			
			var plasmaLabel = new Label();
			plasmaLabel.Text = "Plasma";
			plasmaLabel.SetBinding(VisualElement.IsVisibleProperty, "Place.GivePlasma");
			plasmaLabel.Margin = new Thickness(0, 0, 10, 0);
			plasmaLabel.VerticalOptions = LayoutOptions.Center;
			plasmaLabel.Style = (Style)GetStaticResource("LabelNormal");
			donationTypes.Children.Add(plasmaLabel);
			
			var plateletIcon = new Image();
			plateletIcon.WidthRequest = 20;
			plateletIcon.HeightRequest = 20;
			plateletIcon.Source = (ImageSource)new ImageSourceConverter().ConvertFromInvariantString("ic_platelet");
			plateletIcon.SetBinding(VisualElement.IsVisibleProperty, "Place.GivePlatelet");
			donationTypes.Children.Add(plateletIcon);
			
			var plateletLabel = new Label();
			plateletLabel.Text = "Plaquettes";
			plateletLabel.SetBinding(VisualElement.IsVisibleProperty, "Place.GivePlatelet");
			plateletLabel.VerticalOptions = LayoutOptions.Center;
			plateletLabel.Style = (Style)GetStaticResource("LabelNormal");
			donationTypes.Children.Add(plateletLabel);
			
			content.Children.Add(donationTypes);
			frame.Content = content;
			
			// The frame is wrapped in a ViewCell so a list can use it directly as a row cell.
			var cell = new ViewCell();
			cell.View = frame;
			return cell;
		}
	}
}
