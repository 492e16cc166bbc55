/*
 * Appointment models a donor's booking: identity and contact fields, the ids of its time slot and
 * collection, and optional TimeSlots and Place objects. It is built empty or copied from an
 * AppointmentTransport. SetTimeSlot and SetCollect then attach the related objects and keep the
 * ids in step with them. The JsonIgnore properties derive display text and flags from those
 * attached objects, and return null or false while the objects are missing. Setting
 * DonneurIdentifiantMDD also chooses AppointmentProvider, and GetHashId derives a hex digest from
 * Id using a SHA1 instance created for each object.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Quasarel.AppDonneur.Core.Entities;
using Newtonsoft.Json;

namespace Quasarel.AppDonneur.Core.Models
{
    public class Appointment
    {
        /// <summary>
        /// Serialized under the JSON name "IDCréneau" instead of the property name.
        /// </summary>
        [JsonProperty(PropertyName = "IDCréneau")]
        public int IDTimeSlots { get; set; }
        public int IDCollecte { get; set; }
        public bool IsFixedHours { get; set; }
        public string LastName { get; set; }
        public string FirstName { get; set; }
        public string Courriel { get; set; }
        public string Mobile { get; set; }
        public DateTime Birthday { get; set; }
        public string Enterprise { get; set; }
        public int Id { get; set; } = 0;

        public Place PlaceOfAppointment { get; set; }
        public TimeSlots TimeSlots { get; set; }
        public Appointment()
        {
            this._sha1 = SHA1.Create();
        }

        /// <summary>
        /// Copies scalar fields only, so TimeSlots and PlaceOfAppointment stay null until
        /// SetTimeSlot and SetCollect are called. DonneurIdentifiantMDD is assigned through its
        /// setter, so AppointmentProvider is set here as well.
        /// </summary>
        public Appointment(AppointmentTransport appointment) : this()
        {
            Id = appointment.Id;
            IDTimeSlots = appointment.IDCréneau;
            IDCollecte = appointment.IDCollecte;
            IsFixedHours = appointment.IsFixedHours;
            LastName = appointment.LastName;
            FirstName = appointment.FirstName;
            Courriel = appointment.Courriel;
            Mobile = appointment.Mobile;
            Birthday = appointment.Birthday;
            Enterprise = appointment.Enterprise;
            DonneurIdentifiantMDD = appointment.DonneurIdentifiantMDD;
        }

        private SHA1 _sha1;
        private string _donneurIdentifiantMDD;

        /// <summary>
        /// Hashes the text "donneur_id_" followed by Id, encoded with Encoding.Default. It returns
        /// the 20-byte SHA1 digest as 40 lowercase hex characters with the dashes removed. Equal
        /// Ids give equal strings, and the default Id 0 also produces a value.
        /// </summary>
        public string GetHashId()
        {
            byte[] hash = _sha1.ComputeHash(Encoding.Default.GetBytes($"donneur_id_{Id}"));
            return BitConverter.ToString(hash).Replace("-", "").ToLower();
        }

        public string DonneurIdentifiantMDD
        {
            get
            {
                return _donneurIdentifiantMDD;
            }
            // Null or empty selects Local and anything else selects WebDonneur.
            // AppointmentProvider can still be overwritten afterwards through its own setter.
            set
            {
                _donneurIdentifiantMDD = value;
                if (string.IsNullOrEmpty(_donneurIdentifiantMDD))
                {
                    AppointmentProvider = AppointmentProvider.Local;
                } 
                else
                {
                    AppointmentProvider = AppointmentProvider.WebDonneur;
                }
            }
        }
        [JsonIgnore]
        public AppointmentProvider AppointmentProvider { get; set; }

        /// <summary>
        /// Formats StartDateTime as stored, in the current culture: the full day name, then
        /// day/month/year without leading zeros. It is null when there are no TimeSlots.
        /// </summary>
        [JsonIgnore]
        public string Day => this.StartDateTime?.ToString("dddd d/M/yyyy");

        [JsonIgnore]
        public DateTime? StartDateTime => this.TimeSlots?.StartDateTime;

        /// <summary>
        /// For a flexible slot from 9:05 to 10:30 this returns "Entre 9:05 et 10:30", and for fixed
        /// hours at 14:00 it returns "à 14:00". It uses the local start and end times, and a null
        /// end prints as empty text.
        /// </summary>
        [JsonIgnore]
        public string TimeSlotsString
        {
            get
            {
                if (this.TimeSlots != null)
                {
                    DateTime startDateTime = this.TimeSlots.StartLocalDateTime;

                    if (!this.TimeSlots.IsFixedHours)
                    {
                        DateTime? endDateTime = this.TimeSlots.EndLocalDatetime;
                        return $"Entre {startDateTime:H:mm} et {endDateTime:H:mm}";
                    } 
                    else
                    {
                        return $"à {startDateTime:H:mm}";
                    }
                }
                return null;
            }
        }

        [JsonIgnore]
        public string GroupCode => this.PlaceOfAppointment?.GroupCode;

        [JsonIgnore]
        public string City => this.PlaceOfAppointment?.City;

        /// <summary>
        /// The lifted comparison yields false when TimeSlots is null, so an appointment with no
        /// slot is neither cancelable nor editable. Otherwise the local start must be later than
        /// the current local time.
        /// </summary>
        [JsonIgnore]
        public bool IsCancelable => this.TimeSlots?.StartLocalDateTime > DateTime.Now;

        [JsonIgnore]
        public bool IsEditable => this.TimeSlots?.StartLocalDateTime > DateTime.Now;

        /// <summary>
        /// When TimeSlots or PlaceOfAppointment is missing, the three donation-type flags and
        /// IsFixed fall back to false.
        /// </summary>
        [JsonIgnore]
        public bool IsTypeDonationBlood => this.TimeSlots?.IsTypeBlood ?? false;

        [JsonIgnore]
        public bool IsTypeDonationPlasma => this.TimeSlots?.IsTypePlasma ?? false;

        [JsonIgnore]
        public bool IsTypeDonationPlatelets => this.TimeSlots?.IsTypePlaquettes ?? false;

        [JsonIgnore]
        public bool IsFixed => this.PlaceOfAppointment?.IsFixed ?? false;

        [JsonIgnore]
        public string FullAddress
        {
            get
            {
                return this.PlaceOfAppointment?.FullAddress;
            }
        }

        [JsonIgnore]
        public string Name
        {
            get
            {
                return this.PlaceOfAppointment?.Name;
            }
        }
        /// <summary>
        /// Keeps IDTimeSlots and IsFixedHours matching the attached slot. A null argument throws on
        /// the first read, before any field changes.
        /// </summary>
        public void SetTimeSlot(TimeSlots timeSlots)
        {
            this.IDTimeSlots = timeSlots.ID;
            this.IsFixedHours = timeSlots.IsFixedHours;
            this.TimeSlots = timeSlots;
        }
        /// <summary>
        /// Sets the collection id and replaces PlaceOfAppointment with a new Place built from
        /// collect. The name, address, city and group code properties read from that Place.
        /// </summary>
        public void SetCollect(Collect collect)
        {
            this.IDCollecte = collect.Id;
            this.PlaceOfAppointment = new Place(collect);
        }
    }
}
