// Stands in for Xamarin.CommunityToolkit.Helpers.XCT and the toolkit namespaces the Core only imports (Xamarin.CommunityToolkit is not served here).
namespace Xamarin.CommunityToolkit.Helpers
{
    /// <summary>The toolkit's start-up call; it keeps the assembly linked in, there is nothing else to set up.</summary>
    public static class XCT
    {
        public static void Init()
        {
        }
    }
}

namespace Xamarin.CommunityToolkit.Extensions
{
    public static class XctExtensionsMarker { }
}

namespace Xamarin.CommunityToolkit.Effects
{
    public static class XctEffectsMarker { }
}
