/*
 * Slides an autocomplete suggestion panel up over the FAQ page while the search bar holds text,
 * and slides it back down when the text is cleared or the search bar loses focus. The panel's
 * first measured height becomes its hidden offset, so it starts pushed down by its own height.
 * Each non-empty text change asks the view model for suggestions. Picking a suggestion unfocuses
 * the search bar, which hides the panel, and opens that question's details.
 */
using System.Threading.Tasks;
using Autofac;
using Quasarel.AppDonneur.Core.Controls;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Models.Parameters;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.ViewModels;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using Dorbetor.Prileno.Framework.Xamarin.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quasarel.AppDonneur.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FAQHomeView : ViewBase<FAQHomeViewModel, RootViewControl>
    {
        private static readonly Easing LIST_PLACE_ANIM_EASING = Easing.CubicOut;
        private static readonly Easing SEARCH_AUTOCOMPLETE_ANIM_EASING = Easing.CubicOut;
        private const uint LIST_PLACE_ANIM_TIME_MS = 300;
        private const uint SEARCH_AUTOCOMPLETE_ANIM_TIME_MS = 500;

        /// <summary>
        /// Set before any await in show and hide, so repeated calls during an animation return
        /// early instead of starting a second slide.
        /// </summary>
        private bool _isAutoCompleteVisible = false;
        private bool _searchAutoCompleteTranslationYInitialized = false;
        private double _searchAutoCompleteInitialTranslationY = 0;

        public FAQHomeView()
        {
            InitializeComponent();
        }

        private void SearchAutoCompleteGrid_SizeChanged(object sender, System.EventArgs e)
        {
            // Only the first size change counts, so later resizes keep the original hidden offset.
            if (sender is Grid grid && !_searchAutoCompleteTranslationYInitialized)
            {
                // For example, a grid 400 units tall gets TranslationY 400, which pushes it down
                // by its full height.
                _searchAutoCompleteInitialTranslationY = grid.Height;
                grid.TranslationY = _searchAutoCompleteInitialTranslationY;
                _searchAutoCompleteTranslationYInitialized = true;
            }
        }

        private async Task ShowSearchAutoComplete()
        {
            if (!_isAutoCompleteVisible)
            {
                App.Container.Resolve<IAnalyticsService>().LogEvent("FAQ recherche", null);
                labelTitle.IsVisible = false;
                _isAutoCompleteVisible = true;
                await Task.Delay(100);
                await SearchAutoCompleteGrid.TranslateTo(0, 0, SEARCH_AUTOCOMPLETE_ANIM_TIME_MS, SEARCH_AUTOCOMPLETE_ANIM_EASING);
                // The cancel button is shown only after the slide finishes, and SearchBar_Focused
                // uses it to decide whether to reopen the panel.
                SearchBar.IsCancelVisible = true;
            }
        }

        private async void SearchBar_SearchButtonPressed(object sender, System.EventArgs e)
        {
        }

        private async void SearchBar_Focused(object sender, FocusEventArgs e)
        {
            // After a hide the cancel button is off, so focus alone does not reopen the panel
            // until text changes.
            if (SearchBar.IsCancelVisible)
            {
                await ShowSearchAutoComplete();
            }
        }

        private async Task HideSearchAutoComplete()
        {
            if (_isAutoCompleteVisible)
            {
                labelTitle.IsVisible = true;
                _isAutoCompleteVisible = false;
                // Clearing the selection lets the same suggestion raise ItemSelected again when
                // tapped later.
                AutoCompleteListView.SelectedItem = null;
                SearchBar.IsCancelVisible = false;
                await SearchAutoCompleteGrid.TranslateTo(0, _searchAutoCompleteInitialTranslationY, SEARCH_AUTOCOMPLETE_ANIM_TIME_MS, SEARCH_AUTOCOMPLETE_ANIM_EASING);
                // The suggestions are emptied after the panel has slid out, so stale results are
                // not visible during the animation.
                ViewModel.AutoCompleteSuggestions = new System.Collections.ObjectModel.ObservableCollection<FaqAutocompleteSuggestion>();
            }
        }

        private async void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.NewTextValue))
            {
                // Afficher la liste
                await HideSearchAutoComplete();
            }
            else
            {
                if (!_isAutoCompleteVisible)
                {
                    // Masquer la liste
                    await ShowSearchAutoComplete();
                }

                // Suggestions reload on every non-empty change, even when the panel is already
                // visible.
                await ViewModel.LoadAutocompleteSuggestions();
            }
        }

        private void AutoCompleteListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Unfocusing raises SearchBar_Unfocused, which slides the panel away while navigation
            // starts.
            SearchBar.Unfocus();
            if (e.SelectedItem is FaqAutocompleteSuggestion suggestion)
            {
                FAQQuestionDetailsViewModelParameter questionDetailsParameter = new FAQQuestionDetailsViewModelParameter(new FaqQuestion(suggestion.Entity));
                // The navigation task is not awaited, so this handler returns immediately.
                App.Container.Resolve<INavigationService>().NavigateToInsideParentAsync<FAQQuestionDetailsViewModel, FAQQuestionDetailsViewModelParameter>(questionDetailsParameter);
            }
        }

        private async void SearchBar_Unfocused(object sender, FocusEventArgs e)
        {
            await HideSearchAutoComplete();
        }
    }
}
