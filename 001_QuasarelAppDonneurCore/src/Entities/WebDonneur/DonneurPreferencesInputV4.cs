/*
 * Carries the donor's chosen contact channels (email, SMS, phone, post) and the Adsb flag as
 * booleans.
 */
namespace Quasarel.AppDonneur.Core.Entities.WebDonneur
{
    public class DonneurPreferencesInputV4
    {
        public bool IsCanalEmail { get; set; }
        public bool IsCanalSMS { get; set; }
        public bool IsCanalTel { get; set; }
        public bool IsCanalCourrier { get; set; }
        public bool Adsb { get; set; }
    }
}
