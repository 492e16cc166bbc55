/*
 * Carries the donor's contact-channel consent flags (email, SMS, phone, mail) plus an Adsb flag,
 * and copies them one to one into a DonneurPreferencesInputV4 for the V4 preferences call.
 */
using Quasarel.AppDonneur.Core.Entities.WebDonneur;
using Newtonsoft.Json;

namespace Quasarel.AppDonneur.Core.Models
{
    /// <summary>
    /// Preferences V4
    /// </summary>
    public class UpdatePreferenceInput
    {
        public bool IsCanalEmail { get; set; }

        public bool IsCanalSMS { get; set; }

        public bool IsCanalTel { get; set; }

        public bool IsCanalCourrier { get; set; }

        /// <summary>
        /// Left out when this object is serialised with Newtonsoft.Json, but still copied into the
        /// V4 input below.
        /// </summary>
        [JsonIgnore]
        public bool Adsb { get; set; }

        public DonneurPreferencesInputV4 ToUserPreferencesPatchV4()
        {
            var r = new DonneurPreferencesInputV4();

            r.IsCanalEmail = this.IsCanalEmail;
            r.IsCanalSMS = this.IsCanalSMS;
            r.IsCanalTel = this.IsCanalTel;
            r.IsCanalCourrier = this.IsCanalCourrier;
            r.Adsb = this.Adsb;

            return r;
        }
    }
}
