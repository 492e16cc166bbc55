/*
 * Pairs a region code with a name and exposes the name as both Tag and ToString. Two shared static
 * instances with a null code, labelled from resources, stand for all regions and other regions.
 * Because both codes are null, they differ from each other only by name and by reference.
 */
using Quasarel.AppDonneur.Core.Interfaces;
using Quasarel.AppDonneur.Core.Resources;

namespace Quasarel.AppDonneur.Core.Models
{
    public class ContreIndicationRegion : IStringQueryableItem
    {
        public static ContreIndicationRegion AllRegions = new ContreIndicationRegion(null, Labels.ContreIndicationAllRegions);
        public static ContreIndicationRegion OtherRegions = new ContreIndicationRegion(null, Labels.ContreIndicationOtherRegions);

        public string Tag => RegionName;

        public ContreIndicationRegion(string regionCode, string regionName) {
            RegionCode = regionCode;
            RegionName = regionName;
        }

        public string RegionCode { get; set; }

        public string RegionName { get; set; }

        public override string ToString()
        {
            return RegionName;
        }
    }
}
