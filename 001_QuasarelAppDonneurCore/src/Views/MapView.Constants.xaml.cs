/*
 * Holds shared animation easings, a map centering distance and an event subscription container for
 * the list and map view.
 */
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;
using Dorbetor.Prileno.Framework.Xamarin;
using Dorbetor.Prileno.Framework.Xamarin.Views;
using Quasarel.AppDonneur.Core.ViewModels;
using System.Reactive.Disposables;
using Quasarel.AppDonneur.Core.Resources;
using Quasarel.AppDonneur.Core.Extensions;
using Quasarel.AppDonneur.Core.Controls;

namespace Quasarel.AppDonneur.Core.Views
{
	/// <summary>
	/// A view that handles the list & map view UI component
	/// </summary>
	public partial class MapView : ViewBase<MapViewModel, RootViewControl>
	{
		#region Constants

		/// <summary>
		/// CubicOut starts fast and slows toward the end of the animation.
		/// </summary>
		private static readonly Easing LIST_PLACE_ANIM_EASING = Easing.CubicOut;
		private static readonly Easing SEARCH_AUTOCOMPLETE_ANIM_EASING = Easing.CubicOut;
		/// <summary>
		/// Half a kilometre, which is 500 metres.
		/// </summary>
		private static readonly Distance CENTERING_DISTANCE = Distance.FromKilometers(0.5);
		/// <summary>
		/// Static, so every MapView instance shares this one container of subscriptions.
		/// </summary>
		private static readonly CompositeDisposable EventSubscriptions = new CompositeDisposable();
        #endregion
	}
}
