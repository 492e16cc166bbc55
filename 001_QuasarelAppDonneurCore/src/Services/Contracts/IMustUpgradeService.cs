/*
 * Gets upgrade requirement info; force defaults to false.
 */
using Quasarel.AppDonneur.Core.Models;
using System.Threading.Tasks;

namespace Quasarel.AppDonneur.Core.Services.Contracts
{
    public interface IMustUpgradeService
    {
        Task<MustUpgradeInfos> GetMustUpgrade(bool force = false);
    }
}
