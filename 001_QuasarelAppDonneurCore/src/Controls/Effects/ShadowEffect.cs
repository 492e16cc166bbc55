/*
 * Routing effect resolved by its id to a platform effect; its shadow settings are plain
 * auto-properties, so later changes raise no notification.
 */
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.Controls.Effects
{
    public class ShadowEffect : RoutingEffect
    {
        public ShadowEffect() : base("Quasarel.AppDonneur.Core.Controls.Effects.PanelShadowEffect")
        {
        }

        public float Radius { get; set; }
        public Color Color { get; set; }
        public float DistanceX { get; set; }
        public float DistanceY { get; set; }
        public float Elevation { get; set; }
    }
}
