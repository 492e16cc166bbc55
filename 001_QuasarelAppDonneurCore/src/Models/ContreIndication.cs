/*
 * ContreIndication holds one contraindication record read with snake_case JSON names. It covers
 * the epidemic, whether and how donation is possible, and a deferral given as a number and a unit
 * in text. DelayTimeSpan turns that pair into a TimeSpan, and the text properties build display
 * strings from the same fields.
 */
using Newtonsoft.Json;
using System;

namespace Quasarel.AppDonneur.Core.Models
{
    public class ContreIndication
    {
        [JsonProperty(PropertyName = "epidemie_concernee")]
        public string EpidemieConcernee { get; set; }
        [JsonProperty(PropertyName = "don_possible_sans_ajournement")]
        public string DonPossibleSansAjournement { get; set; }
        [JsonProperty(PropertyName = "don_possible_texte_court")]
        public string DonPossibleTexteCourt { get; set; }
        [JsonProperty(PropertyName = "don_possible_texte_long")]
        public string DonPossibleTexteLong { get; set; }

        /// <summary>
        /// True only when both the duration and its unit are non-empty. The number itself is not
        /// checked here.
        /// </summary>
        [JsonIgnore]
        public bool HasDelay => !String.IsNullOrEmpty(DureeAjournement) && !String.IsNullOrEmpty(UniteDureeAjournement);

        /// <summary>
        /// Has no JsonIgnore, so it is included when the object is serialized.
        /// </summary>
        public bool HasPossibilityToGiveWithoutDelay => !String.IsNullOrEmpty(DonPossibleSansAjournement);

        [JsonProperty(PropertyName = "note_mise_a_jour")]
        public string NoteMiseAJour { get; set; }
        [JsonProperty(PropertyName = "duree_ajournement")]
        public string DureeAjournement { get; set; }
        [JsonProperty(PropertyName = "unite_duree_ajournement")]
        public string UniteDureeAjournement { get; set; }

        /// <summary>
        /// "2" with "mois" gives 62 days, because a month counts as 31 days, and "3" with
        /// "semaines" gives 21 days. A non-numeric duration, or any other unit including one in a
        /// different case, returns TimeSpan.Zero.
        /// </summary>
        [JsonIgnore]
        public TimeSpan DelayTimeSpan
        {
            get
            {
                int number;
                if(int.TryParse(DureeAjournement, out number))
                {
                    switch (UniteDureeAjournement)
                    {
                        case "mois":
                            return TimeSpan.FromDays(number * 31);
                        case "semaine":
                        case "semaines":
                            return TimeSpan.FromDays(number * 7);
                        case "jour":
                        case "jours":
                            return TimeSpan.FromDays(number);
                    }
                }
                return TimeSpan.Zero;
            }
        }
        /// <summary>
        /// Joins duration and unit with a space, e.g. "2 mois". When both are null it is a single
        /// space.
        /// </summary>
        [JsonIgnore]
        public string AjournementText => $"{DureeAjournement} {UniteDureeAjournement}";

        /// <summary>
        /// Passes duration, unit and epidemic as arguments 0, 1 and 2 to the localized format
        /// string.
        /// </summary>
        [JsonIgnore]
        public string QuizTravelText => String.Format(Resources.Labels.QuizTravelResultKO, DureeAjournement, UniteDureeAjournement, EpidemieConcernee);
    }
}
