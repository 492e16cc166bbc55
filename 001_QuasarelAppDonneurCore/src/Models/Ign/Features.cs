/*
 * Maps a GeoJSON-style geocoding response: a FeatureCollection holds Features, each with a string
 * property bag and a Geometry. Feature reads address parts and kind flags from the bag. It returns
 * null or false when the bag or key is missing, and Label joins the parts into display text.
 * Geometry turns a two-value coordinate array into a map Position.
 */
using System.Collections.Generic;

namespace Quasarel.AppDonneur.Core.Models.Ign
{
    public class Feature
    {
        public string Type { get; set; }
        public Dictionary<string, string> Properties { get; set; }
        public Geometry Geometry { get; set; }

        /// <summary>
        /// ContainsKey is checked first so a missing key gives null rather than a
        /// KeyNotFoundException, and a null Properties also gives null.
        /// </summary>
        public string StreetNumber => Properties?.ContainsKey("number") == true ? Properties["number"] : null;

        public string Street => Properties?.ContainsKey("street") == true ? Properties["street"] : null;

        public string City => Properties?.ContainsKey("city") == true ? Properties["city"] : null;

        public string PostalCode => Properties?.ContainsKey("postalCode") == true ? Properties["postalCode"] : null;

        /// <summary>
        /// Kind checks compare the "_type" value exactly and case-sensitively; a feature without
        /// "_type" counts as none of the three.
        /// </summary>
        public bool IsAddress => Properties?.ContainsKey("_type") == true && Properties["_type"] == "address";
        public bool IsToponyme => Properties?.ContainsKey("_type") == true && Properties["_type"] == "toponyme";
        public bool IsParcel => Properties?.ContainsKey("_type") == true && Properties["_type"] == "parcel";

        public bool IsPr => Properties?.ContainsKey("nature") == true && Properties["nature"] == "pr";

        public string Label
        {
            get
            {
                if (IsToponyme)
                {
                    return $"{City}, {PostalCode}".Trim();
                }
                // Trim only strips the ends: with no number, " Rue A 75001 Paris" becomes "Rue A
                // 75001 Paris", but a missing postal code leaves a double space inside.
                return $"{StreetNumber} {Street} {PostalCode} {City}".Trim();
            }
        }
    }

    public class FeatureCollection
    {
        public string Type { get; set; }
        public List<Feature> Features { get; set; }
    }

    public class Geometry
    {
        public string Type { get; set; }
        public double[] Coordinates { get; set; }

        public Xamarin.Forms.Maps.Position? Position
        {
            get
            {
                // Any other length, such as a third value, gives null instead of a position.
                if (Coordinates.Length == 2)
                {
                    // Coordinates come longitude first, while Position takes latitude first, so
                    // [2.35, 48.85] becomes Position(48.85, 2.35).
                    return new Xamarin.Forms.Maps.Position(Coordinates[1], Coordinates[0]);
                }
                return null;
            }
        }
    }
}
