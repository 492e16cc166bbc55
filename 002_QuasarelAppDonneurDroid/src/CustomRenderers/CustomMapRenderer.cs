/*
 * Draws a CustomMap on Android with Google Maps and keeps pin icons in step with the shared Forms
 * element. OnElementChanged stores the CustomMap, subscribes to its selection events and requests
 * the native map. OnMapReady then hooks map clicks, marker clicks and camera events, and forwards
 * them to the element as selection or camera calls. The element answers by raising OnPinSelected
 * or OnPinUnselected, and the renderer swaps that marker's icon for a bitmap built from the pin
 * type, with the pin label painted on it. CreateMarker uses the same bitmap builder for each pin's
 * first icon.
 */
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Quasarel.AppDonneur.Core.Controls;
using Quasarel.AppDonneur.Core.Models.EventArgs;
using Xamarin.Forms;
using Xamarin.Forms.Maps.Android;
using Xamarin.Forms.Platform.Android;
using System;
using System.Linq;
using Android.Graphics;
using Android.Graphics.Drawables;
using Color = Android.Graphics.Color;
using MapRenderer = Quasarel.AppDonneur.Droid.CustomRenderers.CustomMapRenderer;
using Quasarel.AppDonneur.Core.Models;

[assembly: ExportRenderer(typeof(CustomMap), typeof(MapRenderer))]
namespace Quasarel.AppDonneur.Droid.CustomRenderers
{
    public class CustomMapRenderer : Xamarin.Forms.Maps.Android.MapRenderer, IOnMapReadyCallback
    {
        /// <summary>
        /// Native map, assigned in OnMapReady and null until then.
        /// </summary>
        GoogleMap _googleMap;
        /// <summary>
        /// The CustomMap being rendered; the handlers read PinSelected and ClusteredCustomPins from
        /// it.
        /// </summary>
        CustomMap _formsMap;
        public CustomMapRenderer(Android.Content.Context context) : base(context)
        {
        }

        protected override void OnMapReady(GoogleMap map)
        {
            base.OnMapReady(map);

            // Getting the google map object on map ready
            _googleMap = map;

            if (_googleMap != null)
            {
                _googleMap.MapClick += googleMap_MapClick;
                _googleMap.CameraChange += googleMap_CameraMove;
                _googleMap.MarkerClick += googleMap_MarkerClick;
                

                _googleMap.UiSettings.ZoomControlsEnabled = false;
                _googleMap.UiSettings.MyLocationButtonEnabled = false;
                _googleMap.CameraMoveStarted += GoogleMap_CameraMoveStarted;
            }
        }
       

        protected override void OnElementChanged(ElementChangedEventArgs<Xamarin.Forms.Maps.Map> e)
        {
            // Removes the click handler from the current native map before the element changes;
            // OnMapReady adds it again once the map is ready.
            if (_googleMap is not null) 
                _googleMap.MapClick -= googleMap_MapClick;
            
            base.OnElementChanged(e);

            // Get the new Xamarin forms element and store it in a variable for later use
            if (e.NewElement != null)
            {
                _formsMap = (CustomMap)e.NewElement;
                _formsMap.OnHightlightPinSelectedRequested += FormsMap_OnPinSelectionRequested;
                _formsMap.OnPinSelected += FormsMap_OnPinSelected;
                _formsMap.OnPinUnselected += FormsMap_OnPinUnselected;

                // Passing this as the callback makes OnMapReady run when the map is ready, which
                // is where the native events are subscribed.
                Control.GetMapAsync(this);
            }
        }

        // obtain the CustomPin
        private void googleMap_MarkerClick(object sender, GoogleMap.MarkerClickEventArgs e)
        {
            var marker = e.Marker;
            var customPin = GetCustomPin(marker);

            if (customPin != null)
            {
                // A clustered pin tapped while another pin is selected clears the current
                // selection; in every other case the tapped pin becomes the selection. Markers
                // with no matching CustomPin are ignored.
                if (customPin.IsClustered && _formsMap.PinSelected is not null)
                    ((CustomMap)Element).RaisePinUnselected(_formsMap.PinSelected);
                else
                    ((CustomMap)Element).RaisePinSelected(customPin);
            }
        }

        /// <summary>
        /// A tap on the map outside any marker clears the current selection, if one exists.
        /// </summary>
        private void googleMap_MapClick(object sender, GoogleMap.MapClickEventArgs e)
        {
            var selectedPin = ((CustomMap)Element).PinSelected;
            if (selectedPin != null)
            {
                ((CustomMap)Element).RaisePinUnselected(selectedPin);
            }
        }
        private void googleMap_CameraMove(object sender, System.EventArgs e)
        {
            ((CustomMap)Element).OnCameraMoved();
        }

        private void GoogleMap_CameraMoveStarted(object sender, GoogleMap.CameraMoveStartedEventArgs e)
        {
            ((CustomMap)Element).OnCameraMoving();
        }

        /// <summary>
        /// Restores the normal icon for a pin that lost the selection; GetMarkerForPin finds the
        /// native marker the base renderer created for that pin.
        /// </summary>
        private void FormsMap_OnPinUnselected(object sender, CustomPinSelectedEventArgs e)
        {
            var markerToRecolor = GetMarkerForPin(e.Pin);
            markerToRecolor.SetIcon(BitmapDescriptorFactory.FromBitmap(GetBitmap(e.Pin)));
        }
        /// <summary>
        /// Swaps in the selected-state icon, which uses the _sel drawables for reserved and default
        /// pins.
        /// </summary>
        private void FormsMap_OnPinSelected(object sender, CustomPinSelectedEventArgs e)
        {
            var markerToRecolor = GetMarkerForPin(e.Pin);
            markerToRecolor.SetIcon(BitmapDescriptorFactory.FromBitmap(GetSelectedBitmap(e.Pin)));
        }

        /// <summary>
        /// Pins that are not CustomPin get empty MarkerOptions, with no position, title or icon set
        /// here.
        /// </summary>
        protected override MarkerOptions CreateMarker(Xamarin.Forms.Maps.Pin pin)
        {
            var marker = new MarkerOptions();

            if (pin is CustomPin customPin)
            {
                marker.SetPosition(new LatLng(pin.Position.Latitude, pin.Position.Longitude));
                marker.SetTitle(pin.Label);

                var bitmapDescriptor = GetBitmap(customPin);
                marker.SetIcon(BitmapDescriptorFactory.FromBitmap(bitmapDescriptor));
            }

            return marker;
        }

        /// <summary>
        /// Paints white, shadowed text centered on the bitmap and then shifted by the offsets.
        /// textSize is in dp and is multiplied by the display density, so 14 at density 2 gives 28
        /// px. DrawText takes the baseline, so y adds half the text height. For example, a 100x120
        /// bitmap with 40x20 text bounds gives x = 30 and y = 70.
        /// </summary>
        private void DrawTextOnPin(Bitmap bitmap, string text, int xOffset, int yOffset, int textSize)
        {
            //center the text inside the bitmap
            Canvas canvas = new Canvas(bitmap);
            float scale = Resources.DisplayMetrics.Density;

            Paint paint = new Paint();
            paint.AntiAlias = true;
            paint.Color = Color.White;
            paint.TextSize = (int)(textSize * scale);
            paint.SetShadowLayer(1, 0, 1, Color.DarkGray);
            Rect bounds = new Rect();
            paint.GetTextBounds(text, 0, text.Length, bounds);
            int x = ((bitmap.Width - bounds.Width()) / 2 + xOffset);
            int y = ((bitmap.Height + bounds.Height()) / 2 + yOffset);
            canvas.DrawText(text, x, y, paint);
        }

        /// <summary>
        /// Matches a native marker to its pin by comparing Id values, and returns null when no
        /// clustered pin matches.
        /// </summary>
        private CustomPin GetCustomPin(Marker annotation)
        {
            return _formsMap.ClusteredCustomPins.FirstOrDefault(p => p.Id == annotation.Id);
        }

        /// <summary>
        /// Polls every 400 ms until the selected pin is gone, has an Id, or the tries run out.
        /// Returning true keeps the timer running. tries starts at 20 and is decremented before the
        /// check, so the timer stops on the 21st tick at most, about 8.4 seconds after the request.
        /// </summary>
        private void FormsMap_OnPinSelectionRequested(object sender, System.EventArgs e)
        {
            var tries = 20;
            Device.StartTimer(System.TimeSpan.FromMilliseconds(400), () =>
            {
                var pin = _formsMap.PinSelected;
                var ret = --tries < 0 || pin is null || SelectPin(pin);
                return !ret;
            });
        }

        /// <summary>
        /// Reports only whether the pin already has an Id; it changes no map state.
        /// </summary>
        bool SelectPin(CustomPin pin)
        {
            return pin.Id is not null;
        }

        /// <summary>
        /// Builds the unselected icon in three steps: decode the drawable for the pin type, copy it
        /// as a mutable bitmap so a Canvas can draw on it, then paint the label. Clustered pins get
        /// a 14 dp label, centered. Other pins get an 11 dp label raised by 12% of the height, only
        /// when the label is non-empty. On a 120 px bitmap, the offset is (int)(-14.4) = -14.
        /// </summary>
        private Android.Graphics.Bitmap GetBitmap(CustomPin customPin)
        {
            Android.Graphics.Bitmap originalBitmap;
            switch (customPin.TypeDuLieu)
            {
                case CustomPin.TypePin.TypeDon:
                    originalBitmap = BitmapFactory.DecodeResource(Resources, Resource.Drawable.pinTarif);
                    break;
                case CustomPin.TypePin.TypeIdeal:
                    originalBitmap = BitmapFactory.DecodeResource(Resources, Resource.Drawable.marker_ideal);
                    break;
                case CustomPin.TypePin.TypeReseved:
                    originalBitmap = BitmapFactory.DecodeResource(Resources, Resource.Drawable.marker_red_resa);
                    break;
                default:
                    originalBitmap = BitmapFactory.DecodeResource(Resources, Resource.Drawable.marker_red);
                    break;
            }

            // GetConfig can return null for some bitmap formats; Argb8888 is used in that case so
            // Copy still receives a config.
            Bitmap.Config config = originalBitmap.GetConfig();

            if (config == null)
            {
                config = Bitmap.Config.Argb8888;
            }

            var newBitmap = originalBitmap.Copy(config, true);

            if (customPin.IsClustered)
            {
                DrawTextOnPin(newBitmap, customPin.PinLabel, 0, 0, 14);
            }
            else
            {
                // ajout d'un label sur les autres pin pour affichage du tarif
                if (!String.IsNullOrEmpty(customPin.PinLabel))
                    DrawTextOnPin(newBitmap, customPin.PinLabel, 0, (int)(-0.12 * newBitmap.Height), 11);
                
            }


            return newBitmap;
        }

      

        /// <summary>
        /// Follows the same steps as GetBitmap, with two differences. Reserved and default pins use
        /// the selected drawables. A non-clustered label is raised by 20% of the height, which is
        /// -24 px on a 120 px bitmap.
        /// </summary>
        private Android.Graphics.Bitmap GetSelectedBitmap(CustomPin customPin)
        {
            Android.Graphics.Bitmap originalBitmap;
            switch (customPin.TypeDuLieu)
            {
                case CustomPin.TypePin.TypeDon:
                    originalBitmap = BitmapFactory.DecodeResource(Resources, Resource.Drawable.pinTarif);
                    break;
                case CustomPin.TypePin.TypeIdeal:
                    originalBitmap = BitmapFactory.DecodeResource(Resources, Resource.Drawable.marker_ideal);
                    break;
                case CustomPin.TypePin.TypeReseved:
                    originalBitmap = BitmapFactory.DecodeResource(Resources, Resource.Drawable.marker_red_resa_sel);
                    break;
                default:
                    originalBitmap = BitmapFactory.DecodeResource(Resources, Resource.Drawable.marker_red_sel);
                    break;
            }

            Bitmap.Config config = originalBitmap.GetConfig();

            if (config == null)
            {
                config = Bitmap.Config.Argb8888;
            }

            var newBitmap = originalBitmap.Copy(config, true);

            if (customPin.IsClustered)
            {
                DrawTextOnPin(newBitmap, customPin.PinLabel, 0, 0, 14);
            }
            else
            {
               // ajout d'un label sur les autres pin pour affichage du tarif
               if (!String.IsNullOrEmpty(customPin.PinLabel))
                    DrawTextOnPin(newBitmap, customPin.PinLabel, 0, (int)(-0.2 * newBitmap.Height), 11);
                
            }


            return newBitmap;
        }
    }
}
