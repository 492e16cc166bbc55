/*
 * Loads contraindication data in three levels: countries, then regions by country code, then the
 * list for a country or region code.
 */
using Quasarel.AppDonneur.Core.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Quasarel.AppDonneur.Core.Services.Contracts
{
    public interface IContreIndicationService
    {
        Task<IEnumerable<ContreIndicationCountry>> GetCountryListAsync();

        Task<IEnumerable<ContreIndicationRegion>> GetCountryRegionListAsync(string countryCode);

        Task<IEnumerable<ContreIndication>> GetContreIndicationListAsync(string countryOrRegionCode);
    }
}
