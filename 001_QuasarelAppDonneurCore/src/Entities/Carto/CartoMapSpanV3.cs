/*
 * Holds a map area as its north-east and south-west corners and converts it to a
 * Xamarin.Forms.Maps MapSpan centred between them.
 */
using System;
using Xamarin.Forms.Maps;

namespace Quasarel.AppDonneur.Core.Entities.Carto
{
    public class CartoMapSpanV3
    {
        public double NorthEastLatitude { get; set; }

        public double NorthEastLongitude { get; set; }

        public double SouthWestLatitude { get; set; }

        public double SouthWestLongitude { get; set; }

        public MapSpan ToMapSpan()
        {
            // The centre is the midpoint of the corners. For example, NE (48.9, 2.5) and SW (48.8,
            // 2.2) give a centre of (48.85, 2.35) and spans of 0.1 and 0.3.
            var latitude = (NorthEastLatitude + SouthWestLatitude) / 2;
            var longitude = (SouthWestLongitude + NorthEastLongitude) / 2;
            var width = Math.Abs(NorthEastLatitude - SouthWestLatitude);
            var height = Math.Abs(SouthWestLongitude - NorthEastLongitude);

            // MapSpan takes latitude degrees, then longitude degrees, so "width" here carries the
            // latitude extent.
            return new MapSpan(new Position(latitude, longitude), width, height);
        }
    }
}
