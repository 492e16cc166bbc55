/*
 * Groups three automation identifier strings for a map view's map control, list label and list
 * control.
 */
namespace Quasarel.AppDonneur.Core.Configuration.XamlConsts
{
    public static class MapView
    {
        public const string MapControlAutomationId = "MapControl";
        public const string labelPlaceListAutomationId = "labelPlaceList";
        public const string ListOfPlaceControlAutomationId = "ListOfPlaceControl";
    }

}
