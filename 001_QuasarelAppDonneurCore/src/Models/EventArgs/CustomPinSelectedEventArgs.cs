/*
 * Event data for a map pin selection, noting whether code rather than touch triggered it.
 */
using Quasarel.AppDonneur.Core.Controls;
using System;
using Xamarin.Forms.Maps;

namespace Quasarel.AppDonneur.Core.Models.EventArgs
{
    /// <summary>
    /// System.EventArgs is written in full because, inside this namespace, a bare EventArgs would
    /// resolve to the namespace.
    /// </summary>
    public class CustomPinSelectedEventArgs : System.EventArgs
    {
        public CustomPin Pin { get; set; }
        public bool IsProgramatical { get; set; }
    }
}
