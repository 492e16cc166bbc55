/*
 * Reads and saves PersonalDataSettings asynchronously.
 */
using Quasarel.AppDonneur.Core.Models;
using System.Threading.Tasks;

namespace Quasarel.AppDonneur.Core.Services.Contracts
{
    public interface ISettingsService
    {
        Task<PersonalDataSettings> GetPersonalDataSettings();

        Task SavePersonalDataSettings(PersonalDataSettings personalDataSettings);
    }
}
