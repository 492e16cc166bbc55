#region using




using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

using Dorbetor.Prileno.Framework.Xamarin.Views;


using Quasarel.AppDonneur.Core.Controls;
using Quasarel.AppDonneur.Core.ViewModels;

#endregion

namespace Quasarel.AppDonneur.Core.Views
{
	/// <summary>
	/// La page Contact me.
	/// </summary>
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ContactMeView : ViewBase<ContactMeViewModel,RootViewControl>
	{
		/// <summary>
		/// Initialise une nouvelle instance de la classe
		/// <see cref="T:Quasarel.AppDonneur.Core.Views.ContactMeView"/>.
		/// </summary>
		public ContactMeView()
		{
			// Pads the content clear of the iOS notch and status bar; this matters because the
			// XAML hides the navigation bar.
			this.On<Xamarin.Forms.PlatformConfiguration.iOS>().SetUseSafeArea(true);
			InitializeComponent();
		}
	}
}
