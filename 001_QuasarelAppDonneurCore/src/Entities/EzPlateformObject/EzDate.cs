namespace Quasarel.AppDonneur.Core.Entities.EzPlateformObject
{
    /// <summary>
    /// Date field from the platform; Value.Timestamp holds seconds since the Unix epoch.
    /// </summary>
    public class EzDate
    {
        public EzValue Value { get; set; }
    }
}
