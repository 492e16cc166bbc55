/*
 * Code-behind for a compiled Xamarin.Forms XAML page whose constructor builds its markup.
 */
namespace Quasarel.AppDonneur.Core.Views
{
	using Quasarel.AppDonneur.Core.ViewModels;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AuthenticationPasswordView
	{
		public AuthenticationPasswordView()
		{
			// Creates the XAML-declared elements; named elements are null until this call runs.
			this.InitializeComponent();
		}
	}
}
