/*
 * Reference row linking a department code and label to a region and its contact email.
 */
namespace Quasarel.AppDonneur.Core.Models
{
    public class Ref_DepartementRegionEmail
    {
        public int Id { get; set; }

        public string Monogramme { get; set; }

        public string Region { get; set; }

        public string DepartementCode { get; set; }

        public string DepartementText { get; set; }

        public string EmailRegion { get; set; }

        /// <summary>
        /// Nullable, so rows may have no sort position.
        /// </summary>
        public int? Sort { get; set; }

    }
}
