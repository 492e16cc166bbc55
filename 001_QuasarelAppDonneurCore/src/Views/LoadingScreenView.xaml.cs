/*
 * Code-behind for a XAML-compiled loading screen, typed to its view model and root control through
 * ViewBase.
 */
using Xamarin.Forms.Xaml;

namespace Quasarel.AppDonneur.Core.Views
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class LoadingScreenView : Dorbetor.Prileno.Framework.Xamarin.Views.ViewBase<ViewModels.LoadingScreenViewModel, Controls.RootViewControl>
	{
		
		public LoadingScreenView ()
		{
			// Builds the XAML-declared elements, so it must run before any of them are used.
			InitializeComponent ();
		}
	}
}
