/*
 * Code-behind handlers that link the map, the places list, the details header and the search bar
 * to MapViewModel. Pin selection and unselection are moved onto the main thread; a selection
 * scrolls the places list to the matching place and then runs the view model's command, and any
 * exception stops the busy indicator and shows a toast. Camera changes are copied into MapZoom and
 * MapZoomCenter, search text feeds AutoCompleteCommand, and the details header handlers share the
 * _hasMovedUpViewListPlace flag.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Akavache;
using Quasarel.AppDonneur.Core.Controls;
using Quasarel.AppDonneur.Core.Controls.GestureRecognizers;
using Quasarel.AppDonneur.Core.Converters;
using Quasarel.AppDonneur.Core.Extensions;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Models.EventArgs;
using Quasarel.AppDonneur.Core.ViewModels;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Pages;
using Dorbetor.Prileno.Framework.Xamarin.Commands;
using Dorbetor.Prileno.Framework.Xamarin.Services;
using Dorbetor.Prileno.Framework.Xamarin.Views;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;
using TranslateExtension = Dorbetor.Prileno.Framework.Xamarin.Extensions.TranslateExtension;


namespace Quasarel.AppDonneur.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MapView : ViewBase<MapViewModel, RootViewControl>
    {

        #region Public Constructors

        public MapView()
        : base()
        {
            // Builds the XAML-named elements, such as map, listOfPlace and ViewDetailsPlace, that
            // the handlers below read.
            InitializeComponent();
        }

        #endregion

        #region Private Methods

        private void DetailsHeaderClicked(object sender, EventArgs e)
        {
            // The BindingContext is cast directly to Card and then to CardPlace, so a Card of any
            // other kind throws InvalidCastException here.
            if (sender is PlacesView place && ((CardPlace)((Card)place.BindingContext)).CardContext.ContentDetails is CustomPlace aP)
            {
                _hasMovedUpViewListPlace = false;
                // The flag is cleared and the panel is placed at MAX_LIMIT_VIEW_PAN together; only
                // a pan update with TotalY exactly 0 sets the flag again.
                ViewDetailsPlace.TranslationY = ViewContainerExtension.MAX_LIMIT_VIEW_PAN;
            }
        }

        private void DetailsHeaderPanUpdated(object sender, ResetPanUpdatedEventArgs e)
        {
            // A positive TotalY clears the flag and a TotalY of 0 sets it, while a negative
            // TotalY, such as -20, leaves it unchanged.
            if (e.TotalY > 0)
            {
                _hasMovedUpViewListPlace = false;
            }
            else if (e.TotalY == 0 && _hasMovedUpViewListPlace is false)
            {
                _hasMovedUpViewListPlace = true;
            }
        }

        /// <summary>
        /// Raised when the Map zoom changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Map_CameraMoving(object sender, EventArgs e)
        {
            // Events that are not CameraEventArgs return early.
            if (map is null || !(e is CameraEventArgs cameraArgs))
            {
                return;
            }

            // The doubles are compared exactly, so any tiny change in zoom or centre counts as a
            // move.
            if (cameraArgs.Zoom != map.Region.LatitudeDegrees || cameraArgs.Bounds.Center.Latitude != map.Region.Center.Latitude || cameraArgs.Bounds.Center.Longitude != map.Region.Center.Longitude)
            {
                // With LatitudeDegrees at 0.02, a Zoom of 0.01 updates MapZoom, while a Zoom of
                // 0.05 leaves it unchanged; the centre is updated in both cases.
                if (cameraArgs.Zoom < map.Region.LatitudeDegrees)
                {
                    ViewModel.MapZoom = cameraArgs.Zoom;
                }

                ViewModel.MapZoomCenter = cameraArgs.Bounds.Center;
            }
        }

        /// <summary>
        /// Raised when the user selects a pin on the map
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Map_OnPinSelected(object sender, CustomPinSelectedEventArgs e)
        {
            // Only exceptions thrown before the discarded tasks are returned reach this catch.
            Device.BeginInvokeOnMainThread(() =>
          {
              try
              {
                  if (e?.Pin?.BindingContext is CustomPlace p)
                  {
                      // This finds the index of the first list item whose Position equals the
                      // place's position. It falls back to 0, the top of the list, when
                      // ItemsSource is not an ObservableCollection<ModelLabeled> or no item
                      // matches.
                      var position = ((listOfPlace.ItemsSource as ObservableCollection<ModelLabeled>)?.Select((value, index) => new { value.Position, index }))?.FirstOrDefault(x => x.Position == p.Position)?.index ?? 0;

                      _ = listOfPlace.ScrollToAsync(position, ScrollToPosition.Start, true);
                  }
                  // Runs for every pin, including ones without a CustomPlace context and a null
                  // Pin.
                  _ = ViewModel.SelectPinCommand.ExecuteAsyncIfPossible(e?.Pin);
              }
              catch (Exception ex)
              {
                  // Stopping the indicator keeps a failed selection from leaving the busy state
                  // shown.
                  BusyService.Instance.StopBusyIndicator();
                  _ = ToastService.Instance.TriggerToast(ex);
              }
          });
        }

        /// <summary>
        /// Raised when the user unselect a pin on the map
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Map_OnPinUnselected(object sender, CustomPinSelectedEventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    _ = ViewModel.UnselectPinCommand.ExecuteAsyncIfPossible(e?.Pin);
                }
                catch (Exception ex)
                {
                    BusyService.Instance.StopBusyIndicator();
                    _ = ToastService.Instance.TriggerToast(ex);
                }
            });
        }

        private void OnItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
        }

        private void SearchAutoCompleteGrid_SizeChanged(object sender, EventArgs e)
        {
            if (containerListOfPlace.Height > 0)
            {
                // Example: a 900-high layout with a 200-high suggestion list gives 900 - 320 - 200
                // = 380; nothing changes until the container has a positive height.
                containerListOfPlace.HeightRequest = mainLayout.Height - 320 - AutoCompleteListView.Height;
            }
        }

        private void SearchBar_CancelButtonClicked(object sender, EventArgs e)
        {
           
        }

        private void SearchBar_Focused(object sender, FocusEventArgs e)
        {
           
        }

        private void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Every text change, including clearing the box, sends the new text to
            // AutoCompleteCommand.
            _ = ViewModel.AutoCompleteCommand.ExecuteAsyncIfPossible(e.NewTextValue);
        }

        private void SearchBar_Unfocused(object sender, FocusEventArgs e)
        {
          
        }

        #endregion
    }
}
