/*
 * Pairs a country code with its name. Tag, used for string queries, and ToString both return the
 * name, so lists search and display by name.
 */
using Quasarel.AppDonneur.Core.Interfaces;

namespace Quasarel.AppDonneur.Core.Models
{
    public class ContreIndicationCountry : IStringQueryableItem
    {
        public string Tag => CountryName;

        public ContreIndicationCountry(string countryCode, string countryName) {
            CountryCode = countryCode;
            CountryName = countryName;
        }

        public string CountryCode { get; set; }

        public string CountryName { get; set; }

        public override string ToString()
        {
            return CountryName;
        }
    }
}
