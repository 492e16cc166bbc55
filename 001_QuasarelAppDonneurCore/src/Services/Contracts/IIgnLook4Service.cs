/*
 * Turns an address into a map Position and search text into geocoding suggestions. GeocodeAdress
 * returns Position?, so callers must handle a missing value.
 */
using Quasarel.AppDonneur.Core.Models;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms.Maps;

namespace Quasarel.AppDonneur.Core.Services.Contracts
{
    public interface IIgnLook4Service
    {
        // Use http://www.geoportail.gouv.fr/depot/api/ign/doc/services.html#geocodage:
        /// <summary>http://www.geoportail.gouv.fr/depot/api/ign/doc/geocodage.html#geocodage-direct-usage </summary>
        Task<Position?> GeocodeAdress(string adress);
        Task<IEnumerable<GeoCodingSuggestion>> SuggestAutoComplete(string textToSearch);
    }

}
