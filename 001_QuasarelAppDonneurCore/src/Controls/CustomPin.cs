/*
 * A map pin that carries a display type, an id string and a count of the pins it groups. The
 * four-argument constructor builds a cluster pin: it formats the label from the count and picks
 * the red or blue clustered type from the flag.
 */
using System;
using Quasarel.AppDonneur.Core.Resources;
using Xamarin.Forms.Maps;

namespace Quasarel.AppDonneur.Core.Controls
{
    public class CustomPin: Pin
    {
        public enum TypePin
        {
            Blue,
            Red,
            ClusteredBlue,
            ClusteredRed
        }

        public TypePin TypeDuLieu { get; set; } = TypePin.Blue;

        public CustomPin()
        {
            
        }


        public CustomPin(int clusterPinAmount, Position position, Guid customId, bool hasRed)
        {
            ClusterPinAmount = clusterPinAmount;
            Position = position;            
            Label = string.Format(Labels.ClusteredPinText, ClusterPinAmount);
            TypeDuLieu = hasRed ? TypePin.ClusteredRed : TypePin.ClusteredBlue;
            CustomId = customId.ToString();
            // A short badge is set only when the count is above 1. For example, 150 gives "99+"
            // and 42 gives "42". A count of 1 leaves PinLabel null.
            if (IsClustered)  PinLabel = (ClusterPinAmount < 100) ? ClusterPinAmount.ToString() : "99+";
        }

        public string CustomId { get; set; }
        public object NativeObject { get; set; }
        public bool IsClustered => ClusterPinAmount > 1;

        public bool IsSelected { get; set; }
        public int ClusterPinAmount { get; private set; }

        public string ClusterPinAmountLabel => (ClusterPinAmount < 100) ? ClusterPinAmount.ToString() : "99+";

        public string PinLabel { get; set; }
    }
}
