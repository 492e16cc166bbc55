/*
 * Models a rectangular map area by its four corner points, built directly or from a map span's
 * centre and extent. It tests whether a point or another zone lies inside. When another zone
 * sticks out across exactly one edge, it computes the strip that lies outside. Equality and
 * hashing compare the four corners by value, and Empty, with every corner at (0,0), backs IsEmpty.
 */
using Quasarel.AppDonneur.Core.Entities;
using System.Collections.Generic;
using Xamarin.Forms.Maps;

namespace Quasarel.AppDonneur.Core.Models
{
    public class Zone
    {
        public bool IsEmpty { get => Equals(Empty); }

        public Point NO { get; set; } = new Point(0, 0);
        public Point SE { get; set; } = new Point(0, 0);
        public Point NE { get; set; } = new Point(0, 0);
        public Point SO { get; set; } = new Point(0, 0);

        public Zone() { }

        public Zone(Point nO, Point sE, Point nE, Point sO)
        {
            NO = nO;
            SE = sE;
            NE = nE;
            SO = sO;
        }

        public Zone(MapSpan mapSpan)
        {
            // Corners are the centre plus or minus half of each span: centre (45, 5) with spans of
            // 2 and 4 degrees gives NO (46, 3) and SE (44, 7).
            NO = new Point(mapSpan.Center.Latitude + mapSpan.LatitudeDegrees / 2, mapSpan.Center.Longitude - mapSpan.LongitudeDegrees / 2);
            SE = new Point(mapSpan.Center.Latitude - mapSpan.LatitudeDegrees / 2, mapSpan.Center.Longitude + mapSpan.LongitudeDegrees / 2);
            NE = new Point(mapSpan.Center.Latitude + mapSpan.LatitudeDegrees / 2, mapSpan.Center.Longitude + mapSpan.LongitudeDegrees / 2);
            SO = new Point(mapSpan.Center.Latitude - mapSpan.LatitudeDegrees / 2, mapSpan.Center.Longitude - mapSpan.LongitudeDegrees / 2);
        }

        public bool IsInZone(Zone zone)
        {
            return IsInZone(zone.NO)
                && IsInZone(zone.SE)
                && IsInZone(zone.NE)
                && IsInZone(zone.SO);
        }

        public bool IsInZone(Point point)
        {
            // Latitude must lie between the southern and northern edges and longitude between the
            // western and eastern edges; the SO and NE checks use the comparison operators of
            // Point.
            return NO.Latitude >= point.Latitude && NO.Longitude <= point.Longitude &&
                   SO <= point && NE >= point &&
                   SE.Latitude <= point.Latitude && SE.Longitude >= point.Longitude;
        }

        /// <summary>
        /// The four side tests need conflicting corner memberships, so at most one of them holds
        /// and the list has zero or one zone; a zone fully inside, or crossing a corner, gives an
        /// empty list.
        /// </summary>
        public IEnumerable<Zone> AllZoneOut(Zone zone)
        {
            var res = new List<Zone>();

            Zone zoneRight = GetZoneOutRight(zone);
            Zone zoneLeft = GetZoneOutLeft(zone);
            Zone zoneTop = GetZoneOutTop(zone);
            Zone zoneBottom = GetZoneOutBottom(zone);

            if (zoneRight is Zone) { res.Add(zoneRight); }
            if (zoneLeft is Zone) { res.Add(zoneLeft); }
            if (zoneTop is Zone) { res.Add(zoneTop); }
            if (zoneBottom is Zone) { res.Add(zoneBottom); }

            return res;
        }


        /// <summary>
        /// West corners inside and east corners outside means the other zone sticks out to the
        /// east.
        /// </summary>
        public bool IsOutRight(Zone zone) => IsInZone(zone.NO) && IsInZone(zone.SO) && !IsInZone(zone.NE) && !IsInZone(zone.SE);

        public bool IsOutLeft(Zone zone) => !IsInZone(zone.NO) && !IsInZone(zone.SO) && IsInZone(zone.NE) && IsInZone(zone.SE);

        public bool IsOutTop(Zone zone) => !IsInZone(zone.NO) && IsInZone(zone.SO) && !IsInZone(zone.NE) && IsInZone(zone.SE);

        public bool IsOutBottom(Zone zone) => IsInZone(zone.NO) && !IsInZone(zone.SO) && IsInZone(zone.NE) && !IsInZone(zone.SE);

        public static Zone Empty = new Zone();

        /// <summary>
        /// The strip runs from this zone's east edge to the other zone's east edge: this zone at
        /// longitudes 3 to 7 and the other at 5 to 9 give a strip from 7 to 9 at the other zone's
        /// latitudes.
        /// </summary>
        public Zone GetZoneOutRight(Zone zone)
        {
            if (IsOutRight(zone))
            {
                Zone sortie = new Zone
                {
                    NO = new Point(zone.NO.Latitude, NE.Longitude),
                    SO = new Point(zone.SO.Latitude, SE.Longitude),
                    NE = zone.NE,
                    SE = zone.SE
                };
                return sortie;
            }
            else return null;
        }

        /// <summary>
        /// Mirror of the east case: the strip keeps the other zone's west corners and ends at this
        /// zone's west edge.
        /// </summary>
        public Zone GetZoneOutLeft(Zone zone)
        {
            if (IsOutLeft(zone))
            {
                Zone sortie = new Zone
                {
                    NO = zone.NO,
                    SO = zone.SO,
                    NE = new Point(zone.NE.Latitude, NO.Longitude),
                    SE = new Point(zone.SE.Latitude, SO.Longitude),
                };
                return sortie;
            }
            else return null;
        }

        /// <summary>
        /// The strip keeps the other zone's north corners and moves its south corners up to this
        /// zone's north latitude.
        /// </summary>
        public Zone GetZoneOutTop(Zone zone)
        {
            if (IsOutTop(zone))
            {
                Zone sortie = new Zone
                {
                    NO = zone.NO,
                    SO = new Point(NO.Latitude, zone.SO.Longitude),
                    NE = zone.NE,
                    SE = new Point(NE.Latitude, zone.SE.Longitude)
                };
                return sortie;
            }
            else return null;
        }

        /// <summary>
        /// The strip keeps the other zone's south corners and moves its north corners down to this
        /// zone's south latitude.
        /// </summary>
        public Zone GetZoneOutBottom(Zone zone)
        {
            if (IsOutBottom(zone))
            {
                Zone sortie = new Zone
                {
                    NO = new Point(SO.Latitude, zone.NO.Longitude),
                    SO = zone.SO,
                    NE = new Point(SE.Latitude, zone.NE.Longitude),
                    SE = zone.SE
                };
                return sortie;
            }
            else return null;
        }

        public override int GetHashCode()
        {
            // A weighted sum of the corner hashes; in the default unchecked context it wraps on
            // overflow.
            return NE.GetHashCode() + 13 * NO.GetHashCode() + 17 * SE.GetHashCode() + 23 * SO.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            bool value = false;
            Zone zone = obj as Zone;
            // A null argument or one that is not a Zone gives false; otherwise all four corners
            // must match with Point's == operator.
            if (zone != default)
            {
                value = zone.NE == NE && zone.SE == SE && zone.NO == NO && zone.SO == SO;
            }

            return value;
        }

    }
}
