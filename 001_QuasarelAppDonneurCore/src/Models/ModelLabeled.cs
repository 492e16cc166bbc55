using Xamarin.Forms.Maps;

namespace Quasarel.AppDonneur.Core.Models
{
    /// <summary>
    /// An item the map turns into a pin with this position and label.
    /// </summary>
    public class ModelLabeled
    {
        public Position Position { get; set; }

        public string Label { get; set; }
    }

    /// <summary>
    /// A place shown on the map.
    /// </summary>
    public class CustomPlace : ModelLabeled
    {
    }
}
