// Stands in for Xamarin.Forms.Maps Position, Distance and MapSpan (Xamarin.Forms.Maps is not served here).
// A span is a centre plus its height and width in degrees; radius and degrees convert on a sphere of radius 6371 km.
using System;

namespace Xamarin.Forms.Maps
{
    public struct Position : IEquatable<Position>
    {
        public Position(double latitude, double longitude)
        {
            Latitude = Math.Min(Math.Max(latitude, -90.0), 90.0);
            Longitude = Math.Min(Math.Max(longitude, -180.0), 180.0);
        }

        public double Latitude { get; }

        public double Longitude { get; }

        public bool Equals(Position other) => Latitude == other.Latitude && Longitude == other.Longitude;

        public override bool Equals(object obj) => obj is Position other && Equals(other);

        public override int GetHashCode() => Latitude.GetHashCode() * 397 ^ Longitude.GetHashCode();

        public static bool operator ==(Position left, Position right) => left.Equals(right);

        public static bool operator !=(Position left, Position right) => !left.Equals(right);
    }

    public struct Distance
    {
        const double MetersPerMile = 1609.344;

        public Distance(double meters) => Meters = meters;

        public double Meters { get; }

        public double Kilometers => Meters / 1000;

        public static Distance FromKilometers(double kilometers) => new Distance(kilometers * 1000);

        public static Distance FromMiles(double miles) => new Distance(miles * MetersPerMile);
    }

    public sealed class MapSpan
    {
        const double EarthCircumferenceKm = 6371 * 2 * Math.PI;
        const double MinimumRangeDegrees = 0.001 / EarthCircumferenceKm * 360; // one metre

        public MapSpan(Position center, double latitudeDegrees, double longitudeDegrees)
        {
            Center = center;
            LatitudeDegrees = Math.Min(Math.Max(latitudeDegrees, MinimumRangeDegrees), 90.0);
            LongitudeDegrees = Math.Min(Math.Max(longitudeDegrees, MinimumRangeDegrees), 180.0);
        }

        public Position Center { get; }

        public double LatitudeDegrees { get; }

        public double LongitudeDegrees { get; }

        /// <summary>Half the shorter side of the span.</summary>
        public Distance Radius => new Distance(1000 * Math.Min(
            EarthCircumferenceKm * LatitudeDegrees / 360,
            LatitudeCircumferenceKm(Center) * LongitudeDegrees / 360) / 2);

        public static MapSpan FromCenterAndRadius(Position center, Distance radius) =>
            new MapSpan(center,
                2 * radius.Kilometers / EarthCircumferenceKm * 360,
                2 * radius.Kilometers / LatitudeCircumferenceKm(center) * 360);

        static double LatitudeCircumferenceKm(Position position) =>
            EarthCircumferenceKm * Math.Cos(position.Latitude * Math.PI / 180.0);

        public override bool Equals(object obj) =>
            obj is MapSpan other && Center == other.Center && LatitudeDegrees == other.LatitudeDegrees && LongitudeDegrees == other.LongitudeDegrees;

        public override int GetHashCode() => Center.GetHashCode() * 397 ^ LatitudeDegrees.GetHashCode() * 31 ^ LongitudeDegrees.GetHashCode();

        public static bool operator ==(MapSpan left, MapSpan right) => Equals(left, right);

        public static bool operator !=(MapSpan left, MapSpan right) => !Equals(left, right);
    }
}
