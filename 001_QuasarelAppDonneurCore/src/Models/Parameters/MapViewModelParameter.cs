/*
 * Passes an optional search text or place id to the map.
 */
namespace Quasarel.AppDonneur.Core.Models.Parameters
{
    public class MapViewModelParameter
    {
        public string Search { get; set; }

        public int? IdPlace { get; set; }
    }
}
