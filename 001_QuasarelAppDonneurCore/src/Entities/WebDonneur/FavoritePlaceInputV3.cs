namespace Quasarel.AppDonneur.Core.Entities.WebDonneur
{
    /// <summary>
    /// Body adding or removing a favourite site: the site's group and location codes and the
    /// donor's ids.
    /// </summary>
    public class FavoritePlaceInputV3
    {
        public string GrCode { get; set; }

        public string LpCode { get; set; }

        public string Duid { get; set; }

        public string IdMdd { get; set; }
    }
}
