// Stands in for the Rg.Plugins.Popup namespaces the Core only imports (Animations, Extensions): one type each so the usings resolve.
namespace Rg.Plugins.Popup.Animations
{
    public static class RgPopupAnimationsMarker { }
}

namespace Rg.Plugins.Popup.Extensions
{
    public static class RgPopupExtensionsMarker { }
}
