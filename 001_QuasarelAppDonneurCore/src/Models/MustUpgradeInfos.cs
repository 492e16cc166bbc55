namespace Quasarel.AppDonneur.Core.Models
{
    /// <summary>
    /// Status published for the app on this platform: minimum version, maintenance, an optional
    /// information screen, and the versions of the donor and map services to use.
    /// </summary>
    public class MustUpgradeInfos
    {
        /// <summary>
        /// Only an explicit true forces the upgrade; recomputed from MinVersion when one is given.
        /// </summary>
        public bool? MustUpgrade { get; set; }

        public bool InMaintenance { get; set; }

        public string MinVersion { get; set; }

        public string InfoScreen { get; set; }

        public string InfoScreenAction { get; set; }

        /// <summary>
        /// "4" or "3" selects that donor service version, anything else V2.
        /// </summary>
        public string WebDonneurVersion { get; set; }

        /// <summary>
        /// "3" selects the V3 map service, anything else V2.
        /// </summary>
        public string CartoVersion { get; set; }

        public string CartoV3Padding { get; set; }

        public string CartoV3PaddingOneRes { get; set; }
    }
}
