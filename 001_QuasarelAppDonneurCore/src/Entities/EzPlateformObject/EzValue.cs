/*
 * Time value made of an int Timestamp and Offset together with its EzTimezone.
 */
namespace Quasarel.AppDonneur.Core.Entities.EzPlateformObject
{
    public class EzValue
    {
        public EzTimezone Timezone { get; set; }

        public int Offset { get; set; }

        public int Timestamp { get; set; }
    }
}
