/*
 * Declares the handler signature for touch events that carry TouchActionEventArgs.
 */
using Quasarel.AppDonneur.Core.Models.EventArgs;

namespace Quasarel.AppDonneur.Core.Controls.Effects
{
    public delegate void TouchActionEventHandler(object sender, TouchActionEventArgs args);
}
