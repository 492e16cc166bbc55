using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using Quasarel.AppDonneur.Core.Controls;
using Quasarel.AppDonneur.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Quasarel.AppDonneur.Core.Extensions;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Models.EventArgs;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Dorbetor.Prileno.Framework.Xamarin.Core;
using Dorbetor.Prileno.Framework.Xamarin.Views;

namespace Quasarel.AppDonneur.Core.Views
{
    public partial class MapView : ViewBase<MapViewModel, RootViewControl>
    {
        private void SetMapOverlayOpacity(double panelTranslationY, bool animate)
        {
            double newOpacity;

            if (panelTranslationY <= _mapOverlayOpacityTrigger)
            {
                this.MapOverlay.IsVisible = true;
                // Opacity is linear in the panel offset, (trigger - y) / (trigger - maxSize): 0 at
                // the trigger and 1 at _maxSize. With trigger 400, maxSize 100 and y 250, opacity
                // is 150 / 300 = 0.5.
                newOpacity = (-1 / (_mapOverlayOpacityTrigger - _maxSize)) * panelTranslationY + _mapOverlayOpacityTrigger / (_mapOverlayOpacityTrigger - _maxSize);
            }
            else if (this.MapOverlay.IsVisible)
            {
                // Hide the overlay only once, on the first offset past the trigger. Later calls
                // fall through to keep the current opacity.
                newOpacity = 0;
                this.MapOverlay.IsVisible = false;
            }
            else
            {
                // The overlay is already hidden, so keep its opacity as it is.
                newOpacity = this.MapOverlay.Opacity;
            }

            if (animate)
            {
                this.MapOverlay.FadeTo(newOpacity, LIST_PLACE_ANIM_TIME_MS);
            }
            else
            {
                this.MapOverlay.Opacity = newOpacity;
            }
        }

        private async Task ShowSearchAutoComplete()
        {
            // Since we may have multiple consecutive taps, we first make sure
            // there's no non-visible animation running (meaning there's already a show animation running)
            if (!_isAutoCompleteVisible)
            {
                App.Container.Resolve<IAnalyticsService>().LogEvent("Clic carte recherche", null);

                // Set the flag before the first await so repeated taps during the delay and the
                // slide do not start a second show.
                _isAutoCompleteVisible = true;

                await Task.Delay(100);

                await SearchAutoCompleteGrid.TranslateTo(0, 0, SEARCH_AUTOCOMPLETE_ANIM_TIME_MS, SEARCH_AUTOCOMPLETE_ANIM_EASING);

                SearchBar.IsCancelVisible = true;
            }
        }

        private async Task HideSearchAutoComplete()
        {
            // Since we may have multiple consecutive taps, we first make sure
            // there's no visible animation running (meaning there's already a hide animation running)
            if (_isAutoCompleteVisible)
            {
                // Cleared before any await so a concurrent hide call is skipped.
                _isAutoCompleteVisible = false;

                SearchBar.Unfocus();
                AutoCompleteListView.SelectedItem = null;
                SearchBar.IsCancelVisible = false;

                // The overlay may have been altered while suggestions were shown. Recompute it at
                // once from the panel's current offset.
                SetMapOverlayOpacity(this.containerListOfPlace.TranslationY, animate: false);
                
                // Slide back to the grid's own height, which puts it fully off-screen again.
                await SearchAutoCompleteGrid.TranslateTo(0, _searchAutoCompleteInitialTranslationY, SEARCH_AUTOCOMPLETE_ANIM_TIME_MS, SEARCH_AUTOCOMPLETE_ANIM_EASING);
            }
        }

        private async void Map_OnPinSelected(object sender, CustomPinSelectedEventArgs ev)
        {
            if(ev?.Pin != null && !ev.Pin.IsClustered)
            {
                if (ev.Pin.BindingContext is PlacesGroup place)
                {
                    // Analytics
                    App.Container.Resolve<IAnalyticsService>().LogEvent("Sélection Collecte", new Dictionary<string, string>()
                    {
                        { "Source", ev.IsProgramatical ? "Liste" : "Carte" },
                        { "Region", place.RegionName },
                        { "Type Collecte", place.IsFixed ? "MDD" : "Collecte Mobile" }
                    });

                    // Set mode to hide buttons
                    await this.ViewModel.SetSelectedPlace(place);

                    // Save current map position
                    var newMapSpan = MapSpan.FromCenterAndRadius(place.GetPosition(), CENTERING_DISTANCE);

                    // Check if already near
                    if (newMapSpan.IsNear(this.map.VisibleRegion))
                    {
                        // The camera will not move when the target is already in view, so
                        // CameraMoved would never fire. Run the after-selection handler directly.
                        Map_CameraMovedAfterSelection(this.map, System.EventArgs.Empty);
                    }
                    else
                    {
                        // Saved only when the map actually recentres, so unselecting restores the
                        // view the user had before.
                        _oldMapSpan = this.map.VisibleRegion;

                        // Zoom sur la position
                        this.map.CameraMoved += Map_CameraMovedAfterSelection;

                        this.CenterMapOnPosition(newMapSpan);
                    }
                }
            }
        }
        
        private async void Map_OnPinUnselected(object sender, System.EventArgs e)
        {
            await this.ViewModel.SetSelectedPlace(null);
            
            this.listOfPlace.SelectedItem = null;
            
            // Restore Old position
            if (_oldMapSpan != null)
            {
                // Restoring moves the camera, so the same after-move handler is attached for it.
                this.map.CameraMoved += Map_CameraMovedAfterSelection;
                
                CenterMapOnPosition(_oldMapSpan);

                // Cleared so a later unselect without a new selection leaves the map where it is.
                _oldMapSpan = null;
            }
        }
        
        private void SearchBar_Focused(object sender, FocusEventArgs e)
        {
            this.ViewModel.IsAutoCompleteVisible = true;
        }

        private void SearchBar_Unfocused(object sender, FocusEventArgs e)
        {
            if (this.ViewModel.AutoCompleteSuggestions != null
                && this.ViewModel.AutoCompleteSuggestions.Any())
            {
                // When there are no suggestions, losing focus does not change the suggestion
                // grid's visibility.
                this.ViewModel.IsAutoCompleteVisible = false;
            }
        }
        
        private void SearchAutoCompleteGrid_SizeChanged(object sender, System.EventArgs e)
        {
            // Runs only on the first size change. Later resizes keep the first measured offset.
            if (sender is Grid grid && !_searchAutoCompleteTranslationYInitialized)
            {
                // Offset by the grid's own height so it starts fully hidden below its position,
                // ready to slide up to 0.
                _searchAutoCompleteInitialTranslationY = grid.Height;
                grid.TranslationY = _searchAutoCompleteInitialTranslationY;
                _searchAutoCompleteTranslationYInitialized = true;
            }
        }

        private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
        }

        private void OnAutoCompleteSuggestionSelected(object sender, ValueEventArgs<MapSpan> e)
        {
            // Close the keyboard before recentring on the chosen suggestion. A null span only
            // closes it.
            this.SearchBar.searchBar.Unfocus();

            if (e.Value != null)
            {
                CenterMapOnPosition(e.Value);
            }
        }

        private void OnLowerDetailsPlacePanelRequested(object sender, System.EventArgs e)
        {
            AnimateListOfPlace(_minSize);
        }

        private void Map_CameraMoving(object sender, System.EventArgs e)
        {
            // Stop previous request if not finished
            ViewModel.CancelRequestSearchInZone();
       }

        private async void OnIsAutoCompleteVisibleChanged(object sender, ValueEventArgs<bool> e)
        {
            if (e.Value)
            {
                await ShowSearchAutoComplete();
            }
            else
            {
                await HideSearchAutoComplete();
            }
        }

        private void OnPlaceUnselected(object sender, System.EventArgs e)
        {
            this.map.SelectedItem = null;
        }

        private void SearchBar_CancelButtonClicked(object sender, System.EventArgs e)
        {
            ViewModel.IsAutoCompleteVisible = false;
        }
    }
}
