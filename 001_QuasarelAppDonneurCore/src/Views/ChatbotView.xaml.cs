/*
 * Code-behind for the chatbot page, typed by ViewBase with ChatbotViewModel and RootViewControl;
 * its constructor only loads the XAML.
 */
using Dorbetor.Prileno.Framework.Xamarin.Views;
using Quasarel.AppDonneur.Core.Controls;
using Quasarel.AppDonneur.Core.ViewModels;


namespace Quasarel.AppDonneur.Core.Views
{
	public partial class ChatbotView : ViewBase<ChatbotViewModel, RootViewControl>
	{
		public ChatbotView ()
		{
			// Builds the controls declared in this page's XAML; without this call the page would
			// show nothing.
			InitializeComponent ();
		}
	}
}
