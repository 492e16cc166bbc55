using System.Collections.Generic;
using System.Linq;
using Quasarel.AppDonneur.Core.Models;
using Location = Xamarin.Essentials.Location;
using Point = Quasarel.AppDonneur.Core.Entities.Point;

namespace Quasarel.AppDonneur.Core.Extensions
{
    public static class PlaceExtensions
    {
        /// <summary>
        /// One group per group code, in the order the codes first appear; each group holds its
        /// places with the flags already set on them.
        /// </summary>
        public static IEnumerable<PlacesGroup> MergeByGroupCode(this IEnumerable<Place> places)
        {
            return places.GroupBy(p => p.GroupCode).Select(g => new PlacesGroup(g)).ToList();
        }

        public static Point ToPoint(this Location location)
        {
            return new Point(location.Latitude, location.Longitude);
        }
    }
}
