namespace Quasarel.AppDonneur.Core.Entities
{
    /// <summary>
    /// Search around a centre: AreaDelta is the span sent as the diameter in each direction.
    /// </summary>
    public class SearchLocation
    {
        public Point Location { get; set; }

        public Point AreaDelta { get; set; }
    }
}
