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
            InitializeComponent();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Builds the page in code; children are added in z-order, so later ones (search results,
        /// busy indicator, search bar) draw above the map and the slide-up panel.
        /// </summary>
        private void InitializeComponent()
        {
            Resources = new ResourceDictionary();
            Resources.Add("InverseBoolean", new InverseBooleanConverter());
            NavigationPage.SetHasNavigationBar(this, false);
            NavigationPage.SetBackButtonTitle(this, string.Empty);
            SetValue(HasNavigationBarProperty, true);

            rootView = this;

            mainLayout = new Grid { RowSpacing = 0 };
            mainLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(65) });
            mainLayout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            map = new CustomMap
            {
                AutomationId = "MapControl",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Start,
                MapType = MapType.Street,
                BackgroundColor = Color.White
            };
            Grid.SetRowSpan(map, 2);
            map.CameraMoving += Map_CameraMoving;
            map.OnPinSelected += Map_OnPinSelected;
            map.OnPinUnselected += Map_OnPinUnselected;
            map.SetBinding(CustomMap.ActualHeightProperty, "MapHeight", BindingMode.OneWayToSource);
            map.SetBinding(CustomMap.ActualWidthProperty, "MapWidth", BindingMode.OneWayToSource);
            mainLayout.Children.Add(map);

            var mapMessageGrid = new Grid { VerticalOptions = LayoutOptions.Start };
            mapMessageGrid.SetBinding(VisualElement.IsVisibleProperty, "IsMapMessageVisible");
            Grid.SetRow(mapMessageGrid, 1);
            var mapMessageLabel = new Label
            {
                TextColor = (Color)Application.Current.Resources["DonorRed"],
                VerticalOptions = LayoutOptions.Center
            };
            mapMessageLabel.SetBinding(Label.TextProperty, "MapMessage");
            mapMessageGrid.Children.Add(new Frame
            {
                Padding = new Thickness(10),
                Margin = new Thickness(20),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                Content = mapMessageLabel
            });
            mainLayout.Children.Add(mapMessageGrid);

            MapOverlay = new Grid
            {
                BackgroundColor = (Color)Application.Current.Resources["WhiteSmoke"],
                Opacity = 0,
                IsVisible = false
            };
            Grid.SetRowSpan(MapOverlay, 2);
            mainLayout.Children.Add(MapOverlay);

            containerListOfPlace = new Frame
            {
                HorizontalOptions = LayoutOptions.Fill,
                BackgroundColor = Color.White,
                HasShadow = false,
                CornerRadius = 20,
                Padding = new Thickness(0)
            };
            Grid.SetRow(containerListOfPlace, 0);
            Grid.SetRowSpan(containerListOfPlace, 2);

            var listOfPlaceLayout = new Grid { RowSpacing = 0 };
            listOfPlaceLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40) });
            listOfPlaceLayout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            viewSliderIndicator = new ContentView
            {
                VerticalOptions = LayoutOptions.Fill,
                HorizontalOptions = LayoutOptions.Fill,
                Content = new BoxView
                {
                    CornerRadius = new CornerRadius(3),
                    HeightRequest = 6,
                    WidthRequest = 50,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    BackgroundColor = (Color)Application.Current.Resources["GreySeparator"]
                }
            };
            listOfPlaceLayout.Children.Add(viewSliderIndicator);

            ViewAllPlace = new StackLayout
            {
                Padding = new Thickness(0),
                Spacing = 0
            };
            ViewAllPlace.SetBinding(VisualElement.IsVisibleProperty, "IsListOfPlaceVisible");
            Grid.SetRow(ViewAllPlace, 1);

            ViewAllPlaceDragToSlideContainer = new Grid
            {
                RowSpacing = 20,
                Padding = new Thickness(20, 0)
            };
            ViewAllPlaceDragToSlideContainer.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            ViewAllPlaceDragToSlideContainer.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });
            ViewAllPlaceDragToSlideContainer.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            ViewAllPlaceDragToSlideContainer.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var titleLayout = new StackLayout { Spacing = 5 };
            titleInformation = new Label
            {
                HorizontalOptions = LayoutOptions.Fill,
                FontSize = 16,
                Text = "Les lieux de collectes autour de moi",
                Style = (Style)Application.Current.Resources["LabelNormalBoldMidnightBlue"],
                VerticalOptions = LayoutOptions.Center,
                AutomationId = "labelPlaceList"
            };
            titleLayout.Children.Add(titleInformation);
            var resultsNumberLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Fill,
                Style = (Style)Application.Current.Resources["LabelNormalMidnightBlue"],
                VerticalOptions = LayoutOptions.Center,
                AutomationId = "labelPlaceList"
            };
            resultsNumberLabel.SetBinding(Label.TextProperty, "ResultsNumberString");
            titleLayout.Children.Add(resultsNumberLabel);
            ViewAllPlaceDragToSlideContainer.Children.Add(titleLayout);

            var titleSeparator = new BoxView
            {
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Style = (Style)Application.Current.Resources["BoxViewSeparator"],
                Margin = new Thickness(-20, 0)
            };
            Grid.SetColumnSpan(titleSeparator, 2);
            Grid.SetRow(titleSeparator, 1);
            ViewAllPlaceDragToSlideContainer.Children.Add(titleSeparator);
            ViewAllPlace.Children.Add(ViewAllPlaceDragToSlideContainer);

            scrollList = new Grid { VerticalOptions = LayoutOptions.Fill };
            listOfPlace = new ListView
            {
                AutomationId = "ListOfPlaceControl",
                HasUnevenRows = true,
                VerticalOptions = LayoutOptions.Fill,
                BackgroundColor = Color.White,
                SeparatorVisibility = SeparatorVisibility.None,
                ItemTemplate = new DataTemplate(LoadPlaceItemTemplate)
            };
            listOfPlace.ItemSelected += OnItemSelected;
            listOfPlace.SetBinding(ListView.ItemsSourceProperty, "FilteredPlacesList");
            viewDummyFooter = new BoxView
            {
                HeightRequest = 100,
                VerticalOptions = LayoutOptions.Start,
                IsVisible = true
            };
            listOfPlace.Footer = viewDummyFooter;
            scrollList.Children.Add(listOfPlace);
            ViewAllPlace.Children.Add(scrollList);
            listOfPlaceLayout.Children.Add(ViewAllPlace);

            ViewDetailsPlace = new Grid { BackgroundColor = Color.White };
            ViewDetailsPlace.SetBinding(VisualElement.IsVisibleProperty, "IsDetailsPlaceVisible");
            Grid.SetRow(ViewDetailsPlace, 1);
            viewPlaceDetails = new PlacesView();
            viewPlaceDetails.TitleClicked += DetailsHeaderClicked;
            viewPlaceDetails.TitlePanUpdated += DetailsHeaderPanUpdated;
            viewPlaceDetails.SetBinding(BindingContextProperty, "PlacesViewModel");
            viewPlaceDetails.SetBinding(PlacesView.CloseClickCommandProperty, new Binding("BindingContext.ClosePlaceCommand", source: ViewDetailsPlace));
            ViewDetailsPlace.Children.Add(viewPlaceDetails);
            listOfPlaceLayout.Children.Add(ViewDetailsPlace);

            viewPanOverlay = new Grid
            {
                Margin = new Thickness(0, 60, 0, 0),
                BackgroundColor = new Color(0, 0, 0, 0)
            };
            Grid.SetRow(viewPanOverlay, 1);
            listOfPlaceLayout.Children.Add(viewPanOverlay);

            containerListOfPlace.Content = listOfPlaceLayout;
            mainLayout.Children.Add(containerListOfPlace);

            SearchAutoCompleteGrid = new Grid
            {
                VerticalOptions = LayoutOptions.Fill,
                BackgroundColor = Color.White
            };
            Grid.SetRowSpan(SearchAutoCompleteGrid, 2);
            SearchAutoCompleteGrid.SizeChanged += SearchAutoCompleteGrid_SizeChanged;
            SearchAutoCompleteGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(60) });
            SearchAutoCompleteGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            AutoCompleteListView = new ListView
            {
                HasUnevenRows = true,
                ItemTemplate = new DataTemplate(LoadAutoCompleteItemTemplate)
            };
            Grid.SetRow(AutoCompleteListView, 1);
            AutoCompleteListView.SetBinding(ListView.ItemsSourceProperty, "AutoCompleteSuggestions");
            SearchAutoCompleteGrid.Children.Add(AutoCompleteListView);

            var noResultFrame = new Frame
            {
                Padding = new Thickness(10),
                Margin = new Thickness(20),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                Content = new Label
                {
                    Text = (string)((IMarkupExtension)new TranslateExtension { Text = "NoResultForPlace" }).ProvideValue(null),
                    TextColor = (Color)Application.Current.Resources["DonorRed"],
                    VerticalOptions = LayoutOptions.Center
                }
            };
            Grid.SetRow(noResultFrame, 1);
            noResultFrame.SetBinding(VisualElement.IsVisibleProperty, "IsAutoCompleteNoResultVisible");
            SearchAutoCompleteGrid.Children.Add(noResultFrame);

            var autoCompleteIndicator = new ActivityIndicator
            {
                Color = (Color)Application.Current.Resources["DonorRed"],
                IsRunning = true,
                HeightRequest = 70,
                WidthRequest = 70,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center
            };
            Grid.SetRowSpan(autoCompleteIndicator, 2);
            autoCompleteIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsLoadingAutoComplete");
            SearchAutoCompleteGrid.Children.Add(autoCompleteIndicator);
            mainLayout.Children.Add(SearchAutoCompleteGrid);

            var busyIndicator = new BusyIndicator();
            busyIndicator.SetBinding(VisualElement.IsVisibleProperty, "IsBusy");
            Grid.SetRowSpan(busyIndicator, 2);
            mainLayout.Children.Add(busyIndicator);

            var searchLayout = new Grid
            {
                Margin = new Thickness(0, 5, 0, 0),
                Padding = new Thickness(20, 10),
                ColumnSpacing = 15
            };
            Grid.SetRow(searchLayout, 0);
            searchLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            searchLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            searchLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            SearchBar = new CustomCancelSearchBar
            {
                HorizontalOptions = LayoutOptions.Fill,
                Placeholder = (string)((IMarkupExtension)new TranslateExtension { Text = "SearchPlace" }).ProvideValue(null),
                FontFamily = (string)Application.Current.Resources["QuasarelFont"],
                Margin = new Thickness(0),
                HeightRequest = 40,
                VerticalOptions = LayoutOptions.Center,
                PlaceholderColor = (Color)Application.Current.Resources["MidnightBlue"]
            };
            SearchBar.SetValue(CustomCancelSearchBar.FontSizeProperty, 14d);
            SearchBar.SetBinding(CustomCancelSearchBar.TextProperty, "TextSearch");
            SearchBar.SetBinding(CustomCancelSearchBar.SearchCommandProperty, "SearchCommand");
            SearchBar.SetBinding(CustomCancelSearchBar.IsCancelVisibleProperty, "IsAutoCompleteVisible");
            SearchBar.SearchBarFocused += SearchBar_Focused;
            SearchBar.SearchBarUnfocused += SearchBar_Unfocused;
            SearchBar.TextChanged += SearchBar_TextChanged;
            SearchBar.CancelButtonClicked += SearchBar_CancelButtonClicked;
            searchLayout.Children.Add(SearchBar);

            filter = new FramedIconControl
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                WidthRequest = 30,
                HeightRequest = 30,
                CornerRadius = 10,
                BackgroundColor = Color.White
            };
            Grid.SetColumn(filter, 1);
            filter.SetValue(FramedIconControl.ImageHeightRequestProperty, 20d);
            filter.SetValue(FramedIconControl.ImageWidthRequestProperty, 20d);
            filter.SetValue(FramedIconControl.ImageSourceProperty, "ic_filter.png");
            filter.SetBinding(FramedIconControl.ClickedCommandProperty, "OpenFilter");
            searchLayout.Children.Add(filter);

            BtCenter = new FramedIconControl
            {
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0),
                HeightRequest = 30,
                WidthRequest = 30,
                BorderColor = (Color)Application.Current.Resources["GreySeparator"],
                BackgroundColor = Color.White,
                CornerRadius = 10
            };
            BtCenter.SetBinding(FramedIconControl.ClickedCommandProperty, "CenterMapOnUserCommand");
            Grid.SetColumn(BtCenter, 2);
            BtCenter.SetValue(FramedIconControl.ImageSourceProperty, "ic_loc");
            BtCenter.SetValue(FramedIconControl.ImageHeightRequestProperty, 20d);
            BtCenter.SetValue(FramedIconControl.ImageWidthRequestProperty, 20d);
            searchLayout.Children.Add(BtCenter);
            mainLayout.Children.Add(searchLayout);

            SetValue(ContentProperty, mainLayout);
        }

        private void DetailsHeaderClicked(object sender, EventArgs e)
        {
            // Only a details card whose content is a CustomPlace collapses the panel to the pan
            // limit.
            if (sender is PlacesView place && ((CardPlace)((Card)place.BindingContext)).CardContext.ContentDetails is CustomPlace aP)
            {
                _hasMovedUpViewListPlace = false;
                ViewDetailsPlace.TranslationY = ViewContainerExtension.MAX_LIMIT_VIEW_PAN;
            }
        }

        private void DetailsHeaderPanUpdated(object sender, ResetPanUpdatedEventArgs e)
        {
            // Dragging down clears the moved-up flag; a zero offset marks it set once.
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
            if (map is null || !(e is CameraEventArgs cameraArgs))
            {
                return;
            }

            // Compares zoom with the region's latitude span, so any zoom or center change is
            // reported.
            if (cameraArgs.Zoom != map.Region.LatitudeDegrees || cameraArgs.Bounds.Center.Latitude != map.Region.Center.Latitude || cameraArgs.Bounds.Center.Longitude != map.Region.Center.Longitude)
            {
                // Only zooming out below the current span updates MapZoom; the center is always
                // forwarded.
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
            // Pin events may arrive off the UI thread, so list scrolling and commands are
            // marshalled to it.
            Device.BeginInvokeOnMainThread(() =>
          {
              try
              {
                  if (e?.Pin?.BindingContext is CustomPlace p)
                  {
                      // Finds the selected place's row by exact position; with no match or no
                      // observable list it scrolls to row 0.
                      var position = ((listOfPlace.ItemsSource as ObservableCollection<ModelLabeled>)?.Select((value, index) => new { value.Position, index }))?.FirstOrDefault(x => x.Position == p.Position)?.index ?? 0;

                      _ = listOfPlace.ScrollToAsync(position, ScrollToPosition.Start, true);
                  }
                  _ = ViewModel.SelectPinCommand.ExecuteAsyncIfPossible(e?.Pin);
              }
              catch (Exception ex)
              {
                  // Any failure ends a pending busy state and shows the error as a toast.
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
                // Sizes the place panel to the page height minus 320 and the suggestions list; for
                // a 900 high page and 200 high list that gives 380.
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
            // Each keystroke triggers the suggestions command with the new text.
            _ = ViewModel.AutoCompleteCommand.ExecuteAsyncIfPossible(e.NewTextValue);
        }

        private void SearchBar_Unfocused(object sender, FocusEventArgs e)
        {
          
        }

        #endregion
    }
}
