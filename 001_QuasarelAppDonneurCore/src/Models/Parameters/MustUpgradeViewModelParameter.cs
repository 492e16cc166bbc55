/*
 * Tells the upgrade page whether maintenance or a forced upgrade applies.
 */
namespace Quasarel.AppDonneur.Core.Models.Parameters
{
    public class MustUpgradeViewModelParameter
    {
        public bool InMaintenance { get; set; }
        public bool MustUpgrade { get; set; }
    }
}
