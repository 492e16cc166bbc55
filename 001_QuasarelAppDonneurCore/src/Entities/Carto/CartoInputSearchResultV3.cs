/*
 * Plain result of a place search: a name, a postal code and a latitude/longitude pair.
 */
namespace Quasarel.AppDonneur.Core.Entities.Carto
{
    public class CartoInputSearchResultV3
    {
        public string Nom { get; set; }

        public string CodePostal { get; set; }

        public double Lat { get; set; }

        public double Lon { get; set; }
    }
}
