using Quasarel.AppDonneur.Core.Models;
using Newtonsoft.Json;
using System;

namespace Quasarel.AppDonneur.Core.Entities
{
    /// <summary>
    /// Rendez-vous transport
    /// </summary>
    public class AppointmentTransport
    {
        /// <summary>
        /// Id du RDV
        /// </summary>
        [JsonProperty(PropertyName = "id")] public int Id { get; set; } = 0;
        /// <summary>
        /// RDV tranport
        /// </summary>
        public AppointmentTransport()
        {
        }

        /// <summary>
        /// RDV tranport
        /// </summary>
        /// <param name="appointment"></param>
        public AppointmentTransport(Appointment appointment)
        {
            // Copies the booking fields one by one, so a field added to Appointment is not sent
            // until it is also copied here.
            Id = appointment.Id;
            // The slot and collection ids go out as "idCréneau" and "idCollecte", the names set by
            // the attributes below.
            IDCréneau = appointment.IDTimeSlots;
            IDCollecte = appointment.IDCollecte;
            IsFixedHours = appointment.IsFixedHours;
            LastName = appointment.LastName;
            FirstName = appointment.FirstName;
            Courriel = appointment.Courriel;
            Mobile = appointment.Mobile;
            Birthday = appointment.Birthday;
            Enterprise = appointment.Enterprise;
            DonneurIdentifiantMDD = appointment.DonneurIdentifiantMDD;
            // Both notification consents are always set to true here, whatever the donor chose
            // before, so the service is asked to send the email and the SMS for this booking.
            SendMail = true;
            SendSMS = true;
        }

        /// <summary>
        /// Id du créneau
        /// </summary>
        [JsonProperty(PropertyName = "idCréneau")] public int IDCréneau { get; set; }

        /// <summary>
        /// Id de la collecte
        /// </summary>
        [JsonProperty(PropertyName = "idCollecte")] public int IDCollecte { get; set; }

        /// <summary>
        /// Heure fixe
        /// </summary>
        [JsonProperty(PropertyName = "estHeureFixe")] public bool IsFixedHours { get; set; }

        /// <summary>
        /// Nom de famille du donneur
        /// </summary>
        [JsonProperty(PropertyName = "nom")] public string LastName { get; set; }

        /// <summary>
        /// Prenom du donneur
        /// </summary>
        [JsonProperty(PropertyName = "prénom")] public string FirstName { get; set; }

        /// <summary>
        /// Email du donneur
        /// </summary>
        public string Courriel { get; set; }

        /// <summary>
        /// Téléphone mobile du donneur
        /// </summary>
        public string Mobile { get; set; }

        /// <summary>
        /// Date de naissance du donneur
        /// </summary>
        [JsonProperty(PropertyName = "dateDeNaissance")]
        public DateTime Birthday { get; set; }

        /// <summary>
        /// Entreprise du donneur
        /// </summary>
        [JsonProperty(PropertyName = "Entreprise")]
        public string Enterprise { get; set; }

        /// <summary>
        /// Id du donneur
        /// </summary>
        [JsonProperty(PropertyName = "idWebDonneur")]
        public string DonneurIdentifiantMDD { get; set; }

        /// <summary>
        /// Accord d'envoir Email
        /// </summary>
        [JsonProperty(PropertyName = "envoiMail")] public bool SendMail { get; set; }

        /// <summary>
        /// Accord d'envoir Sms
        /// </summary>
        [JsonProperty(PropertyName = "envoiSms")] public bool SendSMS { get; set; }

        /// <summary>
        /// Acces App
        /// </summary>
        public string Application { get; } = "ApplicationMobile";
    }
}
