/*
 * Highlights one of three FAQ tabs, each a label with an underline, and keeps that highlight
 * matched to the view model's selected position. The constructor turns on the iOS safe area and
 * selects tab 0 before any view model is attached. After attachment, each change to
 * SelectedTitlePosition repaints all three tabs.
 */
using Quasarel.AppDonneur.Core.Controls;
using Quasarel.AppDonneur.Core.ViewModels;
using Dorbetor.Prileno.Framework.Xamarin.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quasarel.AppDonneur.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class FAQView : ViewBase<FAQViewModel,RootViewControl>
	{
		public FAQView ()
		{
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Xamarin.Forms.PlatformConfiguration.iOS>(), true);
            InitializeComponent ();
		    DisableAllTabAndSelectOne(0);
        }

        private Label _lastButtonSelected;
        private BoxView _lastLineSelected;

        public override void OnViewModelAttached()
        {
            base.OnViewModelAttached();
            // The subscription is made here because ViewModel is only available once attached.
            ViewModel.PropertyChanged += ViewModel_PropertyChanged;
        }

        private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(FAQViewModel.SelectedTitlePosition))
                DisableAllTabAndSelectOne(ViewModel.SelectedTitlePosition);
        }

        /// <summary>
        /// Every tab is repainted, so exactly one is highlighted for 0 to 2; a value such as 3
        /// leaves all three plain.
        /// </summary>
        private void DisableAllTabAndSelectOne(int indexSelected)
        {
            SetButtonselected(Tab0, Line0, indexSelected == 0);
            SetButtonselected(Tab1, Line1, indexSelected == 1);
            SetButtonselected(Tab2, Line2, indexSelected == 2);
        }

        private void SetButtonselected(Label label, BoxView line, bool isSelected)
        {
            label.FontAttributes = isSelected ? FontAttributes.Bold : FontAttributes.None;
            // Selected tabs take the app's DonorBlue resource colour; unselected ones get black
            // text and a transparent underline.
            label.TextColor = isSelected ? (Color)((App)Application.Current).Resources["DonorBlue"] : Color.Black;
            line.BackgroundColor = isSelected ? (Color)((App)Application.Current).Resources["DonorBlue"] : Color.Transparent;
            if (isSelected)
            {
                _lastButtonSelected = label;
                _lastLineSelected = line;
            }
        }
    }
}
