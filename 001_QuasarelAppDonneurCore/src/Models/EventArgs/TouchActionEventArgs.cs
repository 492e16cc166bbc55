/*
 * Touch event data: pointer id, action type, location and whether the pointer is in contact.
 */
using Quasarel.AppDonneur.Core.Controls.Effects;
using System;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.Models.EventArgs
{
    public class TouchActionEventArgs : System.EventArgs
    {
        /// <summary>
        /// Only this constructor sets the four values; the private setters keep callers from
        /// changing them afterwards.
        /// </summary>
        public TouchActionEventArgs(long id, TouchActionType type, Point location, bool isInContact)
        {
            Id = id;
            Type = type;
            Location = location;
            IsInContact = isInContact;
        }

        public long Id { get; private set; }
        public TouchActionType Type { get; private set; }
        public Point Location { get; private set; }
        public bool IsInContact { get; private set; }
    }
}
