/*
 * Code-behind for a compiled-XAML news page tied to NewsViewModel and RootViewControl through
 * ViewBase, turning on iOS safe-area insets before building its layout.
 */
using Quasarel.AppDonneur.Core.Controls;
using Quasarel.AppDonneur.Core.ViewModels;
using Dorbetor.Prileno.Framework.Xamarin.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Page = Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page;

namespace Quasarel.AppDonneur.Core.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class NewsView : ViewBase<NewsViewModel, RootViewControl>
	{
		public NewsView()
		{
			// Keeps content clear of iOS notches and home indicators; this platform-specific
			// setting is ignored elsewhere.
			Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);

			InitializeComponent();
		}
	}
}
