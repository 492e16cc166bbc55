using System;
using Xamarin.Forms.Maps;

namespace Quasarel.AppDonneur.Core.Extensions
{
    public static class MapSpanExtensions
    {
        /// <summary>
        /// True when <paramref name="other"/> shows the same region to within 1% of the span, so
        /// moving the camera there would not move it.
        /// </summary>
        public static bool IsNear(this MapSpan span, MapSpan other)
        {
            if (other == null)
            {
                return false;
            }

            return Math.Abs(span.Center.Latitude - other.Center.Latitude) <= span.LatitudeDegrees / 100
                && Math.Abs(span.Center.Longitude - other.Center.Longitude) <= span.LongitudeDegrees / 100
                && Math.Abs(span.LatitudeDegrees - other.LatitudeDegrees) <= span.LatitudeDegrees / 100
                && Math.Abs(span.LongitudeDegrees - other.LongitudeDegrees) <= span.LongitudeDegrees / 100;
        }
    }
}
