/*
 * Builds the testimonials page bound to TestimonialsViewModel, turning on the iOS safe area before
 * loading its compiled XAML content.
 */
using Dorbetor.Prileno.Framework.Xamarin.Views;

using Quasarel.AppDonneur.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;
namespace Quasarel.AppDonneur.Core.Views;
using Quasarel.AppDonneur.Core.Controls;
using Dorbetor.Prileno.Framework.Xamarin.Extensions;

/// <summary>
/// Vue des témoignages
/// </summary>
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class TestimonialsView : ViewBase<TestimonialsViewModel, RootViewControl>
{
	/// <summary>
	/// Constructeur
	/// </summary>
	public TestimonialsView()
	{
		// Sets an iOS-only platform option that keeps page content inside the safe area; other
		// platforms ignore it.
		Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page
				.SetUseSafeArea(On<iOS>(), true);

		InitializeComponent();
	}
}
