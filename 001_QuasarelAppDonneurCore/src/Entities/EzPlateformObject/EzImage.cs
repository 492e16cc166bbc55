namespace Quasarel.AppDonneur.Core.Entities.EzPlateformObject
{
    /// <summary>
    /// Image from the platform: Uri is a path relative to the platform's base address.
    /// </summary>
    public class EzImage
    {
        public string Uri { get; set; }

        public string AlternativeText { get; set; }
    }
}
