/*
 * Holds a donor's contact-channel choices as change-notifying booleans for binding. The second
 * constructor fills them from a DonneurPreferencesV4, and JSON names are given only to the four
 * channel flags, while Adsb and Notification are left out of serialization.
 */
using Quasarel.AppDonneur.Core.Entities.WebDonneur;
using Newtonsoft.Json;
using Dorbetor.Prileno.Framework.Xamarin.Models;

namespace Quasarel.AppDonneur.Core.Models
{
    public class Preference : NotifyPropertyChangedBase
    {
        #region Fields

        private bool _email = false;
        private bool _SMS = false;
        private bool _phone = false;
        private bool _deliver = false;
        private bool _notification = false;
        private bool _adsb = false;

        #endregion

        #region Ctor

        public Preference()
        {
            
        }

        /// <summary>
        /// Copies the four channel flags and the ADSB flag from the source. Notification is not set
        /// here and stays false. A null argument throws a NullReferenceException on the first read.
        /// </summary>
        public Preference(DonneurPreferencesV4 preference)
        {
            Email = preference.IsCanalEmail;
            SMS = preference.IsCanalSMS;
            Phone = preference.IsCanalTel;
            Deliver = preference.IsCanalCourrier;

            // Adsb is marked JsonIgnore, so a value copied here stays on the in-memory model and
            // is never written back through JSON.
            Adsb = preference.TransmissionADSB;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The camel-case JSON names differ from the property names, so serialized output uses
        /// "isCanalEmail" and not "Email".
        /// </summary>
        [JsonProperty(PropertyName = "isCanalEmail")]
        public bool Email
        {
            get {
                return _email;
            }
            set {
                _email = value;
                // Each setter raises the change notification on every assignment, even when the
                // value is unchanged, because it does not compare old and new values the way
                // SetProperty does.
                NotifyPropertyChanged();
            }
        }
        
        [JsonProperty(PropertyName = "isCanalSMS")]
        public bool SMS
        {
            get
            {
                return _SMS;
            }
            set
            {
                _SMS = value;
                NotifyPropertyChanged();
            }
        }
        
        [JsonProperty(PropertyName = "isCanalTel")]
        public bool Phone
        {
            get
            {
                return _phone;
            }
            set
            {
                _phone = value;
                NotifyPropertyChanged();
            }
        }
        
        [JsonProperty(PropertyName = "isCanalCourrier")]
        public bool Deliver
        {
            get
            {
                return _deliver;
            }
            set
            {
                _deliver = value;
                NotifyPropertyChanged();
            }
        }

        [JsonIgnore]
        public bool Adsb
        {
            get
            {
                return _adsb;
            }
            set
            {
                _adsb = value;
                NotifyPropertyChanged();
            }
        }

        [JsonIgnore]
        public bool Notification
        {
            get
            {
                return _notification;
            }
            set
            {
                _notification = value;
                NotifyPropertyChanged();
            }
        }
        #endregion
    }
}
