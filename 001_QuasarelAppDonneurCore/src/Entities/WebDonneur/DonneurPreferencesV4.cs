/*
 * Has the same shape as DonneurPreferencesInputV4, except that the last flag is named
 * TransmissionADSB instead of Adsb.
 */
namespace Quasarel.AppDonneur.Core.Entities.WebDonneur
{
    public class DonneurPreferencesV4
    {
        public bool IsCanalEmail { get; set; }
        public bool IsCanalSMS { get; set; }
        public bool IsCanalTel { get; set; }
        public bool IsCanalCourrier { get; set; }
        public bool TransmissionADSB { get; set; }
    }
}
