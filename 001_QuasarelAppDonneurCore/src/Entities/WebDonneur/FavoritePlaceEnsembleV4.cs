/*
 * Receives a favourite site from the service and turns it into the app's FavoritePlace model
 * through ToFavoritePlace.
 */
using Quasarel.AppDonneur.Core.Models;

namespace Quasarel.AppDonneur.Core.Entities.WebDonneur
{
    /// <summary>
    /// A favourite collection site as returned by lieuxprelevement.
    /// </summary>
    public class FavoritePlaceEnsembleV4
    {
        public string GroupCode { get; set; }

        public string LpCode { get; set; }

        public string RegionCode { get; set; }

        public string Name { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public FavoritePlace ToFavoritePlace()
        {
            // Copies each of the six fields into a new FavoritePlace, so later changes to one
            // object do not reach the other.
            return new FavoritePlace()
            {
                GroupCode = GroupCode,
                LpCode = LpCode,
                RegionCode = RegionCode,
                Name = Name,
                Latitude = Latitude,
                Longitude = Longitude
            };
        }
    }
}
