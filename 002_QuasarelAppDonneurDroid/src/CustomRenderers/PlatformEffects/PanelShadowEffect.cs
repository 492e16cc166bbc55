/*
 * Platform effect that reads the first ShadowEffect attached to the element. When its Elevation is
 * above zero, it gives the native container that elevation and the effect's color as the ambient
 * shadow color. Any exception while applying it is written to the console instead of being thrown,
 * and detaching changes nothing.
 */
using Android.Views;
using Quasarel.AppDonneur.Core.Controls.Effects;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Color = Android.Graphics.Color;

namespace Quasarel.AppDonneur.Droid.CustomRenderers.PlatformEffects
{
    public class PanelShadowEffect : Xamarin.Forms.Platform.Android.PlatformEffect
    {
        protected override void OnAttached()
        {
            try
            {
                var shadowSettings = (ShadowEffect)Element.Effects.FirstOrDefault(e => e is ShadowEffect);
                if (shadowSettings == null) return;

                // Implement for shadow on panel
                if (shadowSettings.Elevation > 0.0)
                {
                    Container.Elevation = shadowSettings.Elevation;
                    Container.SetOutlineAmbientShadowColor(shadowSettings.Color.ToAndroid());
                }
            }
            catch (Exception exc)
            {
                System.Console.WriteLine("Cannot set property on attached control. Error: {0}", exc.Message);
            }
        }

        protected override void OnDetached()
        {
        }
    }
}
