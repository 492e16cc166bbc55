/*
 * Code-behind for a XAML page compiled at build time, typed by ViewBase with Covid19QuizViewModel
 * and RootViewControl.
 */
using Quasarel.AppDonneur.Core.ViewModels;
using Dorbetor.Prileno.Framework.Xamarin.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quasarel.AppDonneur.Core.Views {
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Covid19QuizView : ViewBase<Covid19QuizViewModel, Quasarel.AppDonneur.Core.Controls.RootViewControl> {
		public Covid19QuizView () {
			// Builds the controls declared in the matching XAML; controls named there stay null
			// until this call.
			InitializeComponent ();
		}
	}
}
