/*
 * Holds a coordinate pair with value equality and text forms that use the invariant culture, so
 * the decimal separator is always a dot whatever the device's language.
 */
using System;
using System.Globalization;

namespace Quasarel.AppDonneur.Core.Entities
{
    /// <summary>
    /// Latitude/longitude pair. Compared by value; &lt;= and &gt;= compare both coordinates.
    /// </summary>
    public class Point
    {
        public Point() { }

        public Point(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public string LatitudeInvariant => Latitude.ToString(CultureInfo.InvariantCulture);

        public string LongitudeInvariant => Longitude.ToString(CultureInfo.InvariantCulture);

        public static bool operator ==(Point a, Point b) => a is null ? b is null : a.Equals(b);

        public static bool operator !=(Point a, Point b) => !(a == b);

        /// <summary>
        /// Both coordinates must pass the test, so this is only a partial order: (1, 5) and (2, 3)
        /// are neither &lt;= nor &gt;= each other. Unlike ==, these operators throw on a null
        /// operand.
        /// </summary>
        public static bool operator <=(Point a, Point b) => a.Latitude <= b.Latitude && a.Longitude <= b.Longitude;

        public static bool operator >=(Point a, Point b) => a.Latitude >= b.Latitude && a.Longitude >= b.Longitude;

        /// <summary>
        /// Doubles are compared exactly, so coordinates that differ only in their last bit are not
        /// equal.
        /// </summary>
        public override bool Equals(object obj) => obj is Point p && p.Latitude == Latitude && p.Longitude == Longitude;

        /// <summary>
        /// The coordinates are settable, so a Point used as a dictionary key must not change after
        /// insertion, or its hash no longer matches.
        /// </summary>
        public override int GetHashCode() => Latitude.GetHashCode() * 31 + Longitude.GetHashCode();
    }
}
