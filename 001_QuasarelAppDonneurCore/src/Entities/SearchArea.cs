using Quasarel.AppDonneur.Core.Models;

namespace Quasarel.AppDonneur.Core.Entities
{
    /// <summary>
    /// Rectangle searched on the map, given by its north-east and south-west corners.
    /// </summary>
    public class SearchArea
    {
        public SearchArea(Point northEast, Point southWest)
        {
            NorthEast = northEast;
            SouthWest = southWest;
        }

        public SearchArea(Zone zone) : this(zone.NE, zone.SO) { }

        public Point NorthEast { get; set; }

        public Point SouthWest { get; set; }
    }
}
