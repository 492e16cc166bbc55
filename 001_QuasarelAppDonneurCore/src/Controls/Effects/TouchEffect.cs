/*
 * Routing effect resolved by its id string to a platform implementation; OnTouchAction is public
 * so that code can raise TouchAction for an element.
 */
using Quasarel.AppDonneur.Core.Models.EventArgs;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.Controls.Effects
{
    public class TouchEffect : RoutingEffect
    {
        public event TouchActionEventHandler TouchAction;

        public TouchEffect() : base("Quasarel.AppDonneur.Core.Controls.Effects.TouchEffect")
        {
        }

        public bool Capture { set; get; }

        public void OnTouchAction(Element element, TouchActionEventArgs args)
        {
            // With no subscribers, the null-conditional call does nothing.
            TouchAction?.Invoke(element, args);
        }
    }
}
