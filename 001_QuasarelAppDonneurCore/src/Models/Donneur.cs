using Quasarel.AppDonneur.Core.Resources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using Dorbetor.Prileno.Framework.Xamarin.Models;

namespace Quasarel.AppDonneur.Core.Models
{
    /// <summary>
    /// Donor profile bound to the UI. Per-type donation data lives in three DonationInformation
    /// objects, and many flat properties below only forward to them, so those objects must exist
    /// before any forwarding property is read or set.
    /// </summary>
    public class Donneur : NotifyPropertyChangedBase
    {
        private const string NEUTRAL_GENDER = "N/A";
        /// <summary>
        /// Sentinel value: a donor whose IdentifiantMDD still equals this is treated as empty by
        /// IsEmpty.
        /// </summary>
        private const string EMPTY_DONOR_ID = "0000AAAA";

        #region Properties

        private ObservableCollection<Ensemble> _favoritesEnsembles;
        private ObservableCollection<FavoritePlace> _favoritesPlaces;
        private ObservableCollection<DonationInformation> _listDonationInformation;
        private string _firstName;
        private string _lastName;
        private string _nomMarital;
        private DonationInformation _bloodDonation;
        private DonationInformation _plasmaDonation;
        private DonationInformation _plateletDonation;
		private string _bloodGroup;

		public string IdentifiantMDD { get; set; } = EMPTY_DONOR_ID;

        #endregion
        #region Constructors
        public Donneur()
        {
            // The three donation objects are created here so the forwarding properties (NbDonSang,
            // DateEligSang, DonsSang and so on) never dereference null after construction.
            BloodDonation = new DonationInformation(Labels.DonationTypeBloodAbilityTitle, Donation.EDonationType.Sang);
            PlasmaDonation = new DonationInformation(Labels.DonationTypePlasmaAbilityTitle, Donation.EDonationType.Plasma);
            PlateletDonation = new DonationInformation(Labels.DonationTypePlateletsAbilityTitle, Donation.EDonationType.Plaquettes);
            // The list holds the same instances as the three properties, so a change made through
            // either is visible in both. Replacing one property later does not update this list.
            ListDonationInformation = new ObservableCollection<DonationInformation>
            {
                BloodDonation,
                PlasmaDonation,
                PlateletDonation
            };

            // The IsCanal* properties read and write this object, so it must be set before they
            // are used.
            SettingsContactUser = new Preference();
        }
        #endregion


        public DonationInformation BloodDonation { get => _bloodDonation; set => SetProperty(ref _bloodDonation, value); }
        public DonationInformation PlasmaDonation { get => _plasmaDonation; set => SetProperty(ref _plasmaDonation, value); }
        public DonationInformation PlateletDonation { get => _plateletDonation; set => SetProperty(ref _plateletDonation, value); }

        /// <summary>
        /// True until an identifier other than the sentinel is assigned.
        /// </summary>
        public bool IsEmpty => IdentifiantMDD == EMPTY_DONOR_ID;

        public string Duid { get; set; }

        public Guid GuidDonneur { get; set; }

        /// <summary>
        /// Contact.Civilite
        /// </summary>
        public string Civilite { get; set; }

        /// <summary>
        /// Contact.LastName
        /// </summary>
        [JsonProperty(PropertyName = "nom")]
        public string LastName
        {
            get { return _lastName; }
            set
            {
                // FullName is computed, so it gets a change notification only when the stored
                // value actually changed.
                if (SetProperty(ref _lastName, value))
                {
                    NotifyPropertyChanged(nameof(FullName));
                }
            }
        }

        /// <summary>
        /// Contact.Contact.AVB_NomMarital
        /// </summary>
        public string NomMarital
        {
            get { return _nomMarital; }
            set
            {
                // NomMarital takes precedence over LastName in FullName, so a change here can
                // alter the displayed name.
                if (SetProperty(ref _nomMarital, value))
                {
                    NotifyPropertyChanged(nameof(FullName));
                }
            }
        }

        /// <summary>
        /// Contact.Contact.FirstName
        /// </summary>
        [JsonProperty(PropertyName = "prenom")]
        public string FirstName
        {
            get { return _firstName; }
            set
            {
                if (SetProperty(ref _firstName, value))
                {
                    NotifyPropertyChanged(nameof(FullName));
                }
            }
        }

        /// <summary>
        /// Contact.BirthDate
        /// </summary>
        [JsonProperty(PropertyName = "dateNaissance")]
        public DateTime? BirthdayDate { get; set; }

        /// <summary>
        /// Contact.AVB_LieuDeNaissance
        /// </summary>
        public string LieuNaissance { get; set; }

        /// <summary>
        /// Contact.AVB_Etage
        /// </summary>
        public string Etage { get; set; }

        /// <summary>
        /// Contact.AVB_Immeuble
        /// </summary>
        public string Immeuble { get; set; }

        

        /// <summary>
        /// Contact.Address1_Street1
        /// </summary>
        public string Rue { get; set; }


        /// <summary>
        /// Contact.Address1_Postbox
        /// </summary>
        public string BP { get; set; }

        /// <summary>
        /// Contact.Address1_PostalCode
        /// </summary>
        public string CP { get; set; }

        /// <summary>
        /// Contact.Address1_City
        /// </summary>
        public string Ville { get; set; }

        /// <summary>
        /// Contact.AVB_NumeroDepartement
        /// </summary>
        public string NumeroDepartement => GetNumeroDepartement(CP);

        /// <summary>
        /// Returns the first two characters of the postal code, or three for the listed overseas
        /// prefixes. For example, "75011" gives "75" and "97400" gives "974". A non-empty code
        /// shorter than the length taken throws from Substring.
        /// </summary>
        private static string GetNumeroDepartement(string cp)
        {
            // A null or empty postal code yields no department number.
            if(string.IsNullOrEmpty(cp)) return null;

            if (cp.StartsWith("971")
                || cp.StartsWith("972")
                || cp.StartsWith("973")
                || cp.StartsWith("974")
                || cp.StartsWith("975")
                || cp.StartsWith("976")
                || cp.StartsWith("984")
                || cp.StartsWith("986")
                || cp.StartsWith("987")
                || cp.StartsWith("988")
            )
            {
                return cp.Substring(0, 3);
            }

            return cp.Substring(0, 2);
        }
        
        /// <summary>
        /// Contact.AVB_PaysId
        /// </summary>
        public Guid? Pays { get; set; }

        /// <summary>
        /// Contact.AVB_PaysId
        /// </summary>
        [JsonIgnore]
        public string PaysIso { get; set; }

        /// <summary>
        /// Contact.Telephone1
        /// </summary>
        [JsonProperty(PropertyName = "telFix")]
        public string PersonalPhoneNumber { get; set; }

        /// <summary>
        /// Contact.Telephone2
        /// </summary>
        [JsonProperty(PropertyName = "telPro")]
        public string ProfessionalPhoneNumber { get; set; }

        /// <summary>
        /// Contact.MobilePhone
        /// </summary>
        [JsonProperty(PropertyName = "telMob")]
        public string MobilePhoneNumber { get; set; }

        /// <summary>
        /// Contact.EMailAddress1
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// Contact.AVB_Poids
        /// </summary>
        public double Poids { get; set; }

        /// <summary>
        /// Contact.AVB_Taille
        /// </summary>
        public int Taille { get; set; }

        /// <summary>
        /// Contact.AVB_GroupeSanguin
        /// </summary>
        public string GroupeSanguin { get; set; }

        /// <summary>
        /// Contact.AVB_GroupeSanguinRhesus
        /// </summary>
        public string Rhesus { get; set; }

        /// <summary>
        /// Combined blood group information
        /// </summary>
        [JsonProperty(PropertyName = "groupeSanguinLabel")]
        public string BloodGroup
        {
            get { return _bloodGroup; }
            set
            {
                if (SetProperty(ref _bloodGroup, value))
                {
                    // GroupeSanguinRhesusLabel simply returns BloodGroup, so bound views are told
                    // to refresh it too.
                    NotifyPropertyChanged(nameof(GroupeSanguinRhesusLabel));
                }
            }
        }
        
        /// <summary>
        /// Label GroupeSanguin et GroupeSanguinRhesus
        /// </summary>
        public string GroupeSanguinRhesusLabel
        {
            get
            {
                return BloodGroup;
            }
        }

        /// <summary>
        /// Message du groupe sanguin
        /// </summary>
        public string GroupeSanguinMessage { get; set; }

        /// <summary>
        /// Préférence contact - Email
        /// </summary>
        public bool IsCanalEmail
        {
            // Each channel flag is stored in SettingsContactUser. Assigning a new Preference
            // replaces all of them at once.
            get => SettingsContactUser.Email;
            set => SettingsContactUser.Email = value;
        }

        /// <summary>
        /// Préférence contact - SMS
        /// </summary>
        public bool IsCanalSMS
        {
            get => SettingsContactUser.SMS;
            set => SettingsContactUser.SMS = value;
        }

        /// <summary>
        /// Préférence contact - Téléphone
        /// </summary>
        public bool IsCanalTel
        {
            get => SettingsContactUser.Phone;
            set  => SettingsContactUser.Phone = value;
        }

        /// <summary>
        /// Préférence contact - Courrier
        /// </summary>
        public bool IsCanalCourrier
        {
            get => SettingsContactUser.Deliver;
            set => SettingsContactUser.Deliver = value;
        }

        public bool IsCanalNotification
        {
            get => SettingsContactUser.Notification;
            set => SettingsContactUser.Notification = value;
        }

        #region Donation sang
        /// <summary>
        /// Contact.AVB_NbreDonsSang
        /// </summary>
        public int NbDonSang
        {
            // These counts live on the DonationInformation objects, so replacing BloodDonation,
            // PlasmaDonation or PlateletDonation discards them.
            get => BloodDonation.NumberOfDonation;
            set => BloodDonation.NumberOfDonation = value;
        }

        /// <summary>
        /// Contact.AVB_NbreDonsPlasma
        /// </summary>
        public int NbDonPlasma
        {
            get => PlasmaDonation.NumberOfDonation;
            set => PlasmaDonation.NumberOfDonation = value;
        }

        /// <summary>
        /// Contact.AVB_NbreDonsPlaquette
        /// </summary>
        public int NbDonPlaquette
        {
            get => PlateletDonation.NumberOfDonation;
            set => PlateletDonation.NumberOfDonation = value;
        }

        /// <summary>
        /// Nombre total de dons du donneur
        /// </summary>
        public int NbDonTotal { get; set; }

        public int NbMaladesSoignes { get; set; }

        /// <summary>
        /// AVB_DateDernierDonSang
        /// </summary>
        public DateTime? DateEligSang
        {
            get => BloodDonation.DateNextDonation;
            set => BloodDonation.DateNextDonation = value;
        }

        /// <summary>
        /// AVB_DateDernierDonPlasma
        /// </summary>
        public DateTime? DateEligPlasma
        {
            get => PlasmaDonation.DateNextDonation;
            set => PlasmaDonation.DateNextDonation = value;
        }

        /// <summary>
        /// AVB_DateDernierDonPlaquette
        /// </summary>
        public DateTime? DateEligPlaquette
        {
            get => PlateletDonation.DateNextDonation;
            set => PlateletDonation.DateNextDonation = value;
        }

        /// <summary>
        /// Liste des dons de sang
        /// </summary>
        public IEnumerable<Donation> DonsSang
        {
            get => BloodDonation.Donations;
            set => BloodDonation.Donations = value;
        }

        /// <summary>
        /// Liste des dons de plasma
        /// </summary>
        public IEnumerable<Donation> DonsPlasma
        {
            get => PlasmaDonation.Donations;
            set => PlasmaDonation.Donations = value;
        }

        /// <summary>
        /// Liste des dons de plaquettes
        /// </summary>
        public IEnumerable<Donation> DonsPlaquette
        {
            get => PlateletDonation.Donations;
            set => PlateletDonation.Donations = value;
        }

        /// <summary>
        /// Boolean which defines if the historical donations list is set
        /// </summary>
        [JsonIgnore]
        public bool IsDonnationHistoryLoaded { get; set; }

        #endregion Donation sang

        /// <summary>
        /// Date de la présence la plus récente au lieu de don mobile
        /// </summary>
        public DateTime? LoginDate { get; set; }

        /// <summary>
        /// Date de la sortie (non annulée) la plus récente du lieu de don mobile
        /// </summary>
        public DateTime? LogoutDate { get; set; }

        /// <summary>
        /// Date d'éligibilité à venir dans les 10 jours suivant le don de sang en cours
        /// </summary>
        public DateTime? DateEligPlus { get; set; }

        /// <summary>
        /// True si le donneur est contre indiqué
        /// </summary>
        public bool ContreIndique { get; set; }

        /// <summary>
        /// Label du type de don plus
        /// </summary>
        public string LabelEligPlus { get; set; }

        /// <summary>
        /// Type de don en plus : Code de la table AVB_CodeTypePlusProchainDon
        /// </summary>
        public string TypeEligPlus { get; set; }

        /// <summary>
        /// Liste des ensembles
        /// </summary>
        [JsonProperty(PropertyName = "myEnsembles")]
        public ObservableCollection<Ensemble> FavoritesEnsembles
        {
            get { return _favoritesEnsembles; }
            set { SetProperty(ref _favoritesEnsembles, value); }
        }

        /// <summary>
        /// List des lieux favoris
        /// </summary>
        [JsonProperty(PropertyName = "MyLieuxFavoris")]
        public ObservableCollection<FavoritePlace> FavoritesPlaces
        {
            get { return _favoritesPlaces; }
            set { SetProperty(ref _favoritesPlaces, value); }
        }

        /// <summary>
        /// Autorisation de transmission ADSB
        /// </summary>
        public bool? TransmissionADSB { get; set; }

        /// <summary>
        /// Date de sauvegarde de l'autorisation ADSB
        /// </summary>
        public DateTime? DateAccordADSB { get; set; }

        /// <summary>
        /// Date de la retractation ADSB
        /// </summary>
        public DateTime? DateRetractationADSB { get; set; }


        #region Eligibilities

        /// <summary>
        /// Gets or sets the label for the next blood donation date.
        /// </summary>
        public string LabelEligSangMob
        {
            get => BloodDonation.DateNextDonationString;
            set => BloodDonation.DateNextDonationString = value;
        }

        /// <summary>
        /// Gets or sets the label for the next plasm donation date.
        /// </summary>
        public string LabelEligPlasmaMob
        {
            get => PlasmaDonation.DateNextDonationString;
            set => PlasmaDonation.DateNextDonationString = value;
        }

        /// <summary>
        /// Gets or sets the label for the next plate let donation date.
        /// </summary>
        public string LabelEligPlaquetteMob
        {
            get => PlateletDonation.DateNextDonationString;
            set => PlateletDonation.DateNextDonationString = value;
        }
        #endregion

        [JsonIgnore]
        public int NumberOfNeatPerson
        {
            get
            {
                // Three times the sum of the blood, plasma and platelet counts. NbDonTotal is not
                // used. For example, 2 blood, 1 plasma and 0 platelet donations give (2+1+0)*3 =
                // 9.
                return (NbDonSang + NbDonPlasma + NbDonPlaquette) * 3;
            }

        }

        /// <summary>
        /// List of donation types and their informations.
        /// </summary>
        [JsonIgnore]
        public ObservableCollection<DonationInformation> ListDonationInformation
        {
            get => _listDonationInformation;
            set => SetProperty(ref _listDonationInformation, value);
        }

        /// <summary>
        /// List of preferences for user contact.
        /// </summary>
        [JsonIgnore]
        public Preference SettingsContactUser { get; set; }

        /// <summary>
        /// Always true whatever the eligibility data.
        /// </summary>
        [JsonIgnore]
        public bool CanDoDonation => true;

        /// <summary>
        /// The donor full name.
        /// </summary>
        public string FullName => FirstName + " " + (!string.IsNullOrEmpty(NomMarital) ? NomMarital : LastName);

        public string TitleAndFullName
        {
            get
            {
                // GetCivilite never returns null. An unknown code maps to NEUTRAL_GENDER, which is
                // then dropped so no title prefix is shown.
                string titleFormmater = GetCivilite();
                titleFormmater = string.IsNullOrEmpty(titleFormmater) || titleFormmater == NEUTRAL_GENDER ? string.Empty : $"{titleFormmater} ";
                return titleFormmater + FullName;
            }
        }

        #region Rdv

        /// <summary>
        /// Date du prochain RDV Sang
        /// </summary>
        [JsonProperty(PropertyName = "DateProchRdvSang")]
        public DateTime? DateProchainRdvSang { get; set; }
        
				
        
        /// <summary>
        /// Date du prochain RDV Plasma
        /// </summary>
        [JsonProperty(PropertyName = "DateProchRdvPlasma")]
        public DateTime? DateProchainRdvPlasma { get; set; }

        /// <summary>
        /// Date du prochain RDV Plaquette
        /// </summary>
        [JsonProperty(PropertyName = "DateProchRdvPlaquette")]
        public DateTime? DateProchainRdvPlaquette { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Maps the stored Civilite code to a display title. Any other code, including null, gives
        /// NEUTRAL_GENDER.
        /// </summary>
        public string GetCivilite()
        {
            switch (Civilite)
            {
                case "100000000":
                    return "M.";
                case "100000001":
                    return "Mme";
                default:
                    return NEUTRAL_GENDER;
            }
        }

        /// <summary>
        /// Inverse of GetCivilite. Any value other than "M." or "Mme" is stored as the third code,
        /// which GetCivilite reads back as NEUTRAL_GENDER.
        /// </summary>
        public void SetCivilite(string value)
        {
            switch (value)
            {
                case "M.":
                    Civilite = "100000000";
                    break;
                case "Mme":
                    Civilite = "100000001";
                    break;
                default:
                    Civilite = "100000002";
                    break;
            }
        }
        #region Donation
        /// <summary>
        /// Keys are matched exactly: "Sang", "Plasma", "Plaquette". A missing key leaves that
        /// type's history unchanged. A null dictionary throws.
        /// </summary>
        public void SetDonationHistory(IDictionary<string, IEnumerable<Donation>> donnations)
        {
            if (donnations.TryGetValue("Sang", out var donnationsSang))
            {
                // The type is stamped onto each donation before the sequence is stored. If the
                // sequence is lazy, a later enumeration may produce new objects without this type
                // set.
                foreach (Donation don in donnationsSang)
                {
                    don.Type = Donation.EDonationType.Sang;
                }
                DonsSang = donnationsSang;
            }
            if (donnations.TryGetValue("Plasma", out var donnationPlasma))
            {
                foreach (Donation don in donnationPlasma)
                {
                    don.Type = Donation.EDonationType.Plasma;
                }
                DonsPlasma = donnationPlasma;
            }
            if (donnations.TryGetValue("Plaquette", out var donnationsPlaquette))
            {
                foreach (Donation don in donnationsPlaquette)
                {
                    don.Type = Donation.EDonationType.Plaquettes;
                }
                DonsPlaquette = donnationsPlaquette;
            }
        }
        #endregion Donation
        #endregion
    }

    public class DonneurEnsemble
    {
        #region Properties

        public Guid? GuidDonneur { get; set; }
        public string ModifiedBy { get; set; }
        public Guid? GuidEnsemble { get; set; }
        public Guid? GuidDonneurEnsemble { get; set; }
        public int Id { get; set; }
        #endregion
    }

    /// <summary>
    /// Entity to present Ensemble object 
    /// </summary>
    public class Ensemble
    {
        #region Properties
        public int Id { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string CodePostal { get; set; }
        public string Ville { get; set; }
        public bool Hide { get; set; }
        public int Caracteristique { get; set; }
        #endregion

        /// <summary>
        /// The gathered result of the zip code and the city.
        /// </summary>
        public string ZipCodeAndCity => $"{CodePostal} {Ville}";
    }
}
