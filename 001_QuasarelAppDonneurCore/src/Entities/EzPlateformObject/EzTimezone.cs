/*
 * Timezone descriptor: a name and two boolean flags, Transitions and Location.
 */
namespace Quasarel.AppDonneur.Core.Entities.EzPlateformObject
{
    public class EzTimezone
    {
        public string Name { get; set; }

        public bool Transitions { get; set; }

        public bool Location { get; set; }
    }
}
