/*
 * Reference row pairing a postal code with a city and INSEE code.
 */
namespace Quasarel.AppDonneur.Core.Models
{
    public class Ref_Ville
    {
        public int Id { get; set; }

        public string Cp { get; set; }

        public string Ville { get; set; }

        public string Nom { get; set; }

        public string CodeInsee { get; set; }
    }
}
