using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;

namespace Quasarel.AppDonneur.Core.Models
{
    /// <summary>
    /// A notification shown by the device at ShowDate (at once when that date is past). It is
    /// stored as JSON and as a list of strings in the order Id, Title, Content, ShowDate,
    /// DeepLink.
    /// </summary>
    public class LocalNotification
    {
        private const string ShowDateFormat = "o";

        public LocalNotification() { }

        public LocalNotification(string title, string content, int id)
        {
            Title = title;
            Content = content;
            Id = id;
        }

        /// <summary>
        /// Rebuilds a notification from GetParams; missing values keep their defaults.
        /// </summary>
        public LocalNotification(List<string> parameters)
        {
            int.TryParse(parameters.ElementAtOrDefault(0), NumberStyles.Integer, CultureInfo.InvariantCulture, out var id);
            Id = id;
            Title = parameters.ElementAtOrDefault(1);
            Content = parameters.ElementAtOrDefault(2);
            DateTime.TryParseExact(parameters.ElementAtOrDefault(3), ShowDateFormat, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out var showDate);
            ShowDate = showDate;
            DeepLink = parameters.ElementAtOrDefault(4);
        }

        public int Id { get; set; }

        public string Title { get; set; }

        public string Content { get; set; }

        public DateTime ShowDate { get; set; }

        /// <summary>
        /// Link opened when the notification is tapped, e.g. "quasarel://mes-rdv".
        /// </summary>
        public string DeepLink { get; set; }

        public List<string> GetParams()
        {
            return new List<string>
            {
                Id.ToString(CultureInfo.InvariantCulture),
                Title,
                Content,
                ShowDate.ToString(ShowDateFormat, CultureInfo.InvariantCulture),
                DeepLink
            };
        }

        public string Serialize() => JsonConvert.SerializeObject(this);

        public static LocalNotification DeserializeNotification(string json) => JsonConvert.DeserializeObject<LocalNotification>(json);

        #region Presets (a new instance on each read; ids 2 to 8 are the eligibility reminders)

        public static LocalNotification AnniversaireUtilisateurLocalNotification =>
            new LocalNotification("Joyeux anniversaire !", "Toute l'équipe vous souhaite un joyeux anniversaire.", 1) { DeepLink = "quasarel://profil" };

        /// <summary>
        /// Reminder the day before an appointment; each one gets its own id, so reminders of
        /// several appointments do not replace each other.
        /// </summary>
        public static LocalNotification RappelJ1LocalNotification =>
            new LocalNotification("Rappel : rendez-vous demain", null, 100 + (int)(DateTime.Now.Ticks % 1000000000)) { DeepLink = "quasarel://mes-rdv" };

        public static LocalNotification UtilisateurEligibleSangLocalNotification => Eligible(2, "sang");

        public static LocalNotification UtilisateurEligiblePlasmaLocalNotification => Eligible(3, "plasma");

        public static LocalNotification UtilisateurEligiblePlaquettesLocalNotification => Eligible(4, "plaquettes");

        public static LocalNotification UtilisateurEligibleSangPlasmaLocalNotification => Eligible(5, "sang et de plasma");

        public static LocalNotification UtilisateurEligibleSangPlaquettesLocalNotification => Eligible(6, "sang et de plaquettes");

        public static LocalNotification UtilisateurEligiblePlasmaPlaquettesLocalNotification => Eligible(7, "plasma et de plaquettes");

        public static LocalNotification UtilisateurEligibleSangPlaquettesPlasmaLocalNotification => Eligible(8, "sang, de plasma et de plaquettes");

        private static LocalNotification Eligible(int id, string donation) =>
            new LocalNotification("Vous pouvez de nouveau donner", $"Vous êtes à nouveau éligible au don de {donation}. Prenez rendez-vous !", id) { DeepLink = "quasarel://trouver-une-collecte" };

        #endregion
    }
}
