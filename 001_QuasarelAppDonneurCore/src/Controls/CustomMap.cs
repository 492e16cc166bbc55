/*
 * Extends the Xamarin.Forms Map with bindable properties that keep the camera, the pins and the
 * selection in step with a bound view model. Setting CenterPosition or ActualWidth rebuilds Region
 * as a 0.1-mile span, and each new Region is handed to MoveToRegion. ItemsSource is watched
 * through INotifyCollectionChanged: its notifications are mirrored into Pins, with ModelLabeled
 * items wrapped as plain Pins, and CenterPosition is then chosen from the items. SelectedItem
 * changes and VisibleRegion changes are turned into OnPinSelected, OnPinUnselected and CameraMoved
 * events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Models.EventArgs;
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace Quasarel.AppDonneur.Core.Controls
{
    public class CustomMap : Map
    {
        /// <summary>
        /// Plain stored value with no change callback; it defaults to 0.
        /// </summary>
        public static readonly BindableProperty ActualHeightProperty =
            BindableProperty.Create(
                nameof(ActualHeight),
                typeof(double), typeof(CustomMap), default(double));

        /// <summary>
        /// The change callback ignores both widths and re-centres the map on CenterPosition.
        /// </summary>
        public static readonly BindableProperty ActualWidthProperty =
            BindableProperty.Create(
                nameof(ActualWidth),
                typeof(double), typeof(CustomMap), default(double),
                propertyChanged: OnActualWidthPropertyChanged);

        public static readonly BindableProperty CenterMapOnUserCommandProperty =
            BindableProperty.Create(
                nameof(CenterMapOnUserCommand),
                typeof(ICommand), typeof(CustomMap));

        /// <summary>
        /// Two-way, so the centre this control picks in OnItemsSourcePropertyChanged flows back to
        /// the binding source; each change moves Region.
        /// </summary>
        public static readonly BindableProperty CenterPositionProperty =
            BindableProperty.Create(
                nameof(CenterPosition),
                typeof(Position),
                typeof(CustomMap),
                default(Position),
                BindingMode.TwoWay,
                propertyChanged: OnCenterPositionChanged);

        /// <summary>
        /// Declared as IList, but the change callback casts any non-null value to
        /// INotifyCollectionChanged, so a plain List&lt;T&gt; throws InvalidCastException there.
        /// </summary>
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(
                nameof(ItemsSource),
                typeof(IList), typeof(CustomMap),
                default(IList),
                propertyChanged: OnItemsSourcePropertyChanged);

        /// <summary>
        /// Two-way; every new value is passed straight to MoveToRegion, so CenterPosition and
        /// ActualWidth move the map through this property.
        /// </summary>
        public static readonly BindableProperty RegionProperty =
            BindableProperty.Create(
                nameof(Region),
                typeof(MapSpan), typeof(CustomMap),
                default(MapSpan), BindingMode.TwoWay, null,
                (bindable, oldValue, newValue) => ((CustomMap)bindable).MoveToRegion((MapSpan)newValue));

        /// <summary>
        /// The item (a pin's BindingContext) whose pin is selected; setting it raises OnPinSelected
        /// for that pin, and clearing it raises OnPinUnselected for the pin that was selected.
        /// </summary>
        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(
                nameof(SelectedItem),
                typeof(object), typeof(CustomMap),
                propertyChanged: (bindable, oldValue, newValue) => ((CustomMap)bindable).OnSelectedItemChanged(oldValue, newValue));

        public static readonly BindableProperty ShouldGetUserLocationProperty =
            BindableProperty.Create(
                nameof(ShouldGetUserLocation),
                typeof(bool), typeof(CustomMap));

        /// <summary>
        /// Defaults to Position's default, latitude 0 and longitude 0, until something sets it.
        /// </summary>
        public static readonly BindableProperty UserPositionProperty =
            BindableProperty.Create(
                nameof(UserPosition),
                typeof(Position), typeof(CustomMap), default(Position));


        public CustomMap()
        {
            // UserPosition still holds its default here, so the first view is a 0.1-mile span
            // around latitude 0, longitude 0 until CenterPosition, Region or the width changes.
            MoveToRegion(MapSpan.FromCenterAndRadius(
                                    UserPosition,
                                    Distance.FromMiles(0.1)));
        }

        public event EventHandler CameraMoving;

        /// <summary>
        /// Raised when the camera has stopped on a new visible region.
        /// </summary>
        public event EventHandler CameraMoved;

        /// <summary>
        /// Raised from OnSelectedItemChanged with IsProgramatical set to true; Pin is null when no
        /// CustomPin has the item as its BindingContext.
        /// </summary>
        public event EventHandler<CustomPinSelectedEventArgs> OnPinSelected;

        public event EventHandler<CustomPinSelectedEventArgs> OnPinUnselected;

        public double ActualHeight
        {
            get => (double)GetValue(ActualHeightProperty);
            set => SetValue(ActualHeightProperty, value);
        }

        public double ActualWidth
        {
            get => (double)GetValue(ActualWidthProperty);
            set => SetValue(ActualWidthProperty, value);
        }

        public ICommand CenterMapOnUserCommand
        {
            get => (ICommand)GetValue(CenterMapOnUserCommandProperty);
            set => SetValue(CenterMapOnUserCommandProperty, value);
        }

        public Position CenterPosition
        {
            get => (Position)GetValue(CenterPositionProperty);
            set => SetValue(CenterPositionProperty, value);
        }

        public IList? ItemsSource
        {
            get => (IList?)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public MapSpan Region
        {
            get => (MapSpan)GetValue(RegionProperty);
            set => SetValue(RegionProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public bool ShouldGetUserLocation
        {
            get => (bool)GetValue(ShouldGetUserLocationProperty);
            set => SetValue(ShouldGetUserLocationProperty, value);
        }

        public Position UserPosition
        {
            get => (Position)GetValue(UserPositionProperty);
            set => SetValue(UserPositionProperty, value);
        }

        /// <summary>
        /// Replaces all pins with these, on the main thread (callers build them on a worker).
        /// </summary>
        public void SetCustomPins(List<CustomPin> pins)
        {
            // The list is read inside the posted lambda, so changes the caller makes to it before
            // the lambda runs show up in the pins.
            Device.BeginInvokeOnMainThread(() =>
            {
                // Clearing first makes this a replacement; an instance listed twice is added
                // twice.
                Pins.Clear();
                foreach (var pin in pins)
                    Pins.Add(pin);
            });
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            // The base call runs first, so CameraMoved handlers read the already updated
            // VisibleRegion.
            base.OnPropertyChanged(propertyName);
            if (propertyName == nameof(VisibleRegion))
                CameraMoved?.Invoke(this, EventArgs.Empty);
        }

        private void OnSelectedItemChanged(object oldValue, object newValue)
        {
            // Matches by reference on BindingContext and takes the first match, so when two pins
            // share an item only the first is reported.
            CustomPin PinOf(object item) => Pins.OfType<CustomPin>().FirstOrDefault(p => p.BindingContext == item);
            // Replacing item A with item B raises only OnPinSelected for B; OnPinUnselected fires
            // only when the new value is null.
            if (newValue != null)
                OnPinSelected?.Invoke(this, new CustomPinSelectedEventArgs { Pin = PinOf(newValue), IsProgramatical = true });
            else if (oldValue != null)
                OnPinUnselected?.Invoke(this, new CustomPinSelectedEventArgs { Pin = PinOf(oldValue), IsProgramatical = true });
        }

        /// <summary>
        /// Assigning Region runs RegionProperty's callback, which calls MoveToRegion.
        /// </summary>
        private static void OnActualWidthPropertyChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            // A width change moves the map back to the current center.
            if (bindable is CustomMap map)
                map.Region = MapSpan.FromCenterAndRadius(map.CenterPosition, Distance.FromMiles(0.1));
        }

        private static void OnCenterPositionChanged(BindableObject bindable, object oldvalue, object newvalue)
        {
            // Position is a struct, so any set value passes the first check; the chain is
            // CenterPosition, then Region, then MoveToRegion.
            if (newvalue is Position position && bindable is CustomMap map)
                map.Region = MapSpan.FromCenterAndRadius(position, Distance.FromMiles(0.1));
        }

        private static void OnItemsSourcePropertyChanged(BindableObject bindable,
            object oldValue, object newValue)
        {
            // The property is registered on CustomMap, so bindable is a CustomMap here.
            var map = bindable as CustomMap;
            var newObservableCollection = (INotifyCollectionChanged)newValue;
            var oldObservableCollection = (INotifyCollectionChanged)oldValue;

            // Unsubscribing before clearing stops the old list from touching Pins; the clear also
            // drops pins added through SetCustomPins, which survive when the old value is null.
            if (oldObservableCollection != null)
            {
                oldObservableCollection.CollectionChanged -= map.ObservableCollectionChanged;
                map.Pins.Clear();
            }

            if (newObservableCollection != null)
            {
                // Subscribing before replaying the existing items means later changes to the new
                // list are not missed.
                newObservableCollection.CollectionChanged += map.ObservableCollectionChanged;

                // Items already in the new list are copied into Pins here; later Add, Remove and
                // Replace notifications keep Pins in step.
                map.ObservableCollectionChanged(newObservableCollection,
                    new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, (IList)newValue));
                // The centre is kept when an item already sits on the current CenterPosition,
                // otherwise it moves to the first item, and an empty list falls back to
                // UserPosition; lists matching neither branch leave CenterPosition unchanged.
                if (newValue is IEnumerable<Pin> places)
                {
                    if (places?.Any() is true)
                    {
                        // Example: with the centre equal to the second item's position, that
                        // position is written back and the view stays put.
                        var currentCenter = map.ItemsSource.OfType<Pin>()
                            .FirstOrDefault(x => x.Position == map.CenterPosition);
                        // Writing CenterPosition runs OnCenterPositionChanged, so the map moves as
                        // well.
                        map.CenterPosition = currentCenter is null
                            ? places.First().Position
                            : currentCenter.Position;
                    }
                    else
                    {
                        map.CenterPosition = map.UserPosition;
                    }
                }
                else if (newValue is IEnumerable<CustomPlace> pins)
                {
                    // Same centring rule for lists of CustomPlace.
                    if (pins?.Any() is true)
                    {
                        var currentCenter = map.ItemsSource.OfType<CustomPlace>()
                            .FirstOrDefault(x => x.Position == map.CenterPosition);
                        map.CenterPosition = currentCenter is null
                            ? pins.First().Position
                            : currentCenter.Position;
                    }
                    else
                    {
                        map.CenterPosition = map.UserPosition;
                    }
                }
            }
        }

        /// <summary>
        /// Pin items are added as the same instance, ModelLabeled items as a new Pin carrying only
        /// Position and Label, and items of other types are ignored; Move and any other action
        /// leave Pins unchanged.
        /// </summary>
        private void ObservableCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    if (e.NewItems != null)
                    {
                        foreach (var newItem in e.NewItems)
                        {
                            if (newItem is Pin pin)
                            {
                                Pins.Add(pin);
                            }
                            else if (newItem is ModelLabeled model)
                            {
                                // The wrapper keeps no link to its model, so Remove and Replace
                                // must find it again by value.
                                Pins.Add(new Pin()
                                {
                                    Position = model.Position,
                                    Label = model.Label
                                });
                            }
                        }
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                    if (e.OldItems != null)
                    {
                        foreach (var oldItem in e.OldItems)
                        {
                            if (oldItem is Pin pin)
                            {
                                // A Pin is found by Label and Address rather than by reference,
                                // and only the first match is removed: two pins both labelled "A"
                                // at one address lose only the earlier one.
                                Pins.Remove(Pins.FirstOrDefault(x => x.Label == pin.Label && x.Address == pin.Address));
                            }
                            else if (oldItem is ModelLabeled model)
                            {
                                // A ModelLabeled item is matched on Position and Label, the same
                                // pair its wrapper was built from.
                                Pins.Remove(Pins.FirstOrDefault(x => x.Position == model.Position && x.Label == model.Label));
                            }
                        }
                    }
                    break;

                case NotifyCollectionChangedAction.Replace:
                    // Old items are removed before new ones are appended, so a replaced item moves
                    // to the end of Pins rather than keeping its index.
                    if (e.OldItems != null)
                    {
                        foreach (var oldItem in e.OldItems)
                        {
                            if (oldItem is Pin pin)
                            {
                                Pins.Remove(Pins.FirstOrDefault(x => x.Label == pin.Label && x.Address == pin.Address));
                            }
                            else if (oldItem is ModelLabeled model)
                            {
                                Pins.Remove(Pins.FirstOrDefault(x => x.Position == model.Position && x.Label == model.Label));
                            }
                        }
                    }

                    if (e.NewItems != null)
                    {
                        foreach (var newItem in e.NewItems)
                        {
                            if (newItem is Pin pin)
                            {
                                Pins.Add(pin);
                            }
                            else if (newItem is ModelLabeled model)
                            {
                                Pins.Add(new Pin()
                                {
                                    Position = model.Position,
                                    Label = model.Label
                                });
                            }
                        }
                    }
                    break;

                case NotifyCollectionChangedAction.Reset:
                    // Reset carries no items, so Pins is emptied and nothing is re-added from
                    // ItemsSource.
                    Pins.Clear();
                    break;
            }
        }
    }
}
