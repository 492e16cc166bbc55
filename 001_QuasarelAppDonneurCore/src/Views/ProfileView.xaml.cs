/*
 * Drives a profile screen with three tabs (when to give, past donations, donor card) and a
 * donation-history panel. Each tab button selects its own section and unselects the other two.
 * Selecting recolours the button, shows the section and its underline, and logs an analytics
 * event. Clicking a donation type in the past-donations list awaits the view model, fills the
 * history list and sets DisplayHistory. That property's setter is the only code that swaps the
 * main scroll view and footer for the history grid. OnAppearing rebinds the header, re-attaches
 * the click handler and resets to the non-history state.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Autofac;
using Quasarel.AppDonneur.Core.Controls;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.ViewModels;
using Dorbetor.Prileno.Framework.Xamarin.Views;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;
using Application = Xamarin.Forms.Application;

namespace Quasarel.AppDonneur.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfileView : ViewBase<ProfileViewModel, RootViewControl>
    {
        /// <summary>
        /// Starts false, so the DisplayHistory = false in OnAppearing is a no-op the first time and
        /// the XAML's initial visibility stays in place.
        /// </summary>
        private bool _displayHistory;

        public bool DisplayHistory
        {
            get => _displayHistory;
            set
            {
                // Assigning the current value changes no control, so visibility is only rewritten
                // on a real switch.
                if (value == _displayHistory)
                    return;

                _displayHistory = value;
                if (value)
                {
                    MainScrollView.IsVisible = false;
                    GridPastDonations.IsVisible = true;
                    FooterButton.IsVisible = false;
                }
                else
                {
                    MainScrollView.IsVisible = true;
                    GridPastDonations.IsVisible = false;
                    // Only leaving history hides LabelNoHistory; on entry the click handler has
                    // already set it from the donation count.
                    LabelNoHistory.IsVisible = false;
                    FooterButton.IsVisible = true;
                }
            }
        }

        /// <summary>
        /// Uses the same condition that guards the item-click handler: the types list is showing
        /// and the history panel is not.
        /// </summary>
        public bool DisplayLine2 => ListViewPastDonationsTypes.IsVisible && DisplayHistory == false;

        public ProfileView()
        {
            // Applies the safe-area setting only when running on iOS.
            On<iOS>().SetUseSafeArea(true);

            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Bindings in the header resolve against this view's properties rather than the view
            // model.
            HearderListView.BindingContext = this;
            // Removing before adding keeps exactly one subscription across repeated appearances;
            // otherwise each appearance adds a handler and one click loads history several times.
            ListViewPastDonationsTypes.ItemClicked -= ListViewDonationInformation_ItemSelected;
            ListViewPastDonationsTypes.ItemClicked += ListViewDonationInformation_ItemSelected;
            DisplayHistory = false;
        }

        private async void ListViewDonationInformation_ItemSelected(object sender, object donnationInfo)
        {
            if (ListViewPastDonationsTypes.IsVisible && DisplayHistory == false)
            {
                // Awaited so the view model call finishes before the history list is filled and
                // the panel switches.
                await ViewModel.SetDonorDonation();

                // Any item that is not a DonationInformation gives null, and the history panel
                // then opens with its previous ItemsSource. An item with zero donations gives an
                // empty list with LabelNoHistory shown.
                var donationInformation = donnationInfo as DonationInformation;
                if (donationInformation?.Donations != null)
                {
                    ListViewPastDonations.ItemsSource = new ObservableCollection<Donation>(donationInformation.Donations);
                    LabelNoHistory.IsVisible = donationInformation.Donations.Count() == 0;
                }

                DisplayHistory = true;
            }
        }

        private void ButtonWhenGive_Tapped(object sender, EventArgs eventArgs)
        {
            // Each tab handler selects one section and unselects the other two, so a tap leaves
            // exactly one section visible.
            SelectWhenGive();
            UnSelectPastDonations();
            UnSelectDonorCard();
        }

        private void ButtonDonation_Tapped(object sender, EventArgs eventArgs)
        {
            UnSelectWhenGive();
            SelectPastDonnations();
            UnSelectDonorCard();
        }

        private void ButtonDonorCard_Tapped(object sender, EventArgs eventArgs)
        {
            SelectDonorCard();
            UnSelectWhenGive();
            UnSelectPastDonations();
        }

        private void ButtonBackToDonations_Tapped(object sender, EventArgs eventArgs)
        {
            // Returns to the main scroll view and footer and hides the no-history label.
            DisplayHistory = false;
        }

        private void SelectWhenGive()
        {
            // Expects the application resources to hold a Color under this key; the cast fails
            // otherwise.
            ButtonWhenGive.TextColor = (Color)Application.Current.Resources["MidnightBlue"];
            ListViewButtonWhenGive.IsVisible = true;
            lineWhenToGive.IsVisible = true;
            // Only the Select methods log, so each tab tap records one event whose Action names
            // the chosen tab.
            ViewModel.AnalyticsService.LogEvent("Slider compte authentifié", new Dictionary<string, string> { { "Action", "Quand puis-je donner" } });
        }

        private void UnSelectWhenGive()
        {
            ButtonWhenGive.TextColor = (Color)Application.Current.Resources["LightGrey"];
            ListViewButtonWhenGive.IsVisible = false;
            lineWhenToGive.IsVisible = false;
        }

        private void SelectPastDonnations()
        {
            ButtonDonation.TextColor = (Color)Application.Current.Resources["MidnightBlue"];
            ListViewPastDonationsTypes.IsVisible = true;
            linePastDonnations.IsVisible = true;
            ViewModel.AnalyticsService.LogEvent("Slider compte authentifié", new Dictionary<string, string> { { "Action", "Mes dons" } });
        }

        private void UnSelectPastDonations()
        {
            ButtonDonation.TextColor = (Color)Application.Current.Resources["LightGrey"];
            ListViewPastDonationsTypes.IsVisible = false;
            linePastDonnations.IsVisible = false;
        }

        private void SelectDonorCard()
        {
            ButtonDonorCard.TextColor = (Color)Application.Current.Resources["MidnightBlue"];
            GridDonnorCard.IsVisible = true;
            lineDonnorCard.IsVisible = true;
            ViewModel.AnalyticsService.LogEvent("Slider compte authentifié", new Dictionary<string, string> { { "Action", "Ma carte donneur" } });
        }

        private void UnSelectDonorCard()
        {
            ButtonDonorCard.TextColor = (Color)Application.Current.Resources["LightGrey"];
            GridDonnorCard.IsVisible = false;
            lineDonnorCard.IsVisible = false;
        }

        private void CanvaDonorCardBackground_PaintSurface(object sender, SkiaSharp.Views.Forms.SKPaintSurfaceEventArgs e)
        {
        }
    }
}
