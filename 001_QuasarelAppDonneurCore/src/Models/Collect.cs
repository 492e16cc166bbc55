/*
 * Collect models a collection site and session as read from JSON, with JsonProperty mapping French
 * wire names onto English properties. It can also be assembled from a PlaceCollectDateTime and a
 * Place, which fills only the identity and address fields. Computed flags report whether a
 * password is set and whether nested event collections exist. TimeSlotsList carries the slots
 * offered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Quasarel.AppDonneur.Core.Models
{
    public class Collect
    {
        private IEnumerable<TimeSlots> _timeSlotsList;

        public Collect() {}

        /// <summary>
        /// Takes the id from placeCollectDateTime through an int cast and everything else from
        /// place, renaming Address1 to Address and Address2 to MoreAddress. Dates, donation types,
        /// slots, password and visibility flags keep their defaults.
        /// </summary>
        public Collect(PlaceCollectDateTime placeCollectDateTime, Place place)
        {
            this.Id = (int) placeCollectDateTime.Id;
            this.RegionCode = place.RegionCode;
            this.GroupCode = place.GroupCode;
            this.LpCode = place.LpCode;
            this.IsFixed = place.IsFixed;
            this.Name = place.Name;
            this.Latitude = place.Latitude;
            this.Longitude = place.Longitude;
            this.Address = place.Address1;
            this.MoreAddress = place.Address2;
            this.City = place.City;
            this.PhoneNumber = place.PhoneNumber;
            this.ZipCode = place.ZipCode;
        }

        [JsonProperty(PropertyName = "id")]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "estSiteFixe")]
        public bool IsFixed { get; set; }

        [JsonProperty(PropertyName = "nom")]
        public string Name { get; set; }

        /// <summary>
        /// These coordinates, Password, RegionCode and CollectesEvenementielles have no
        /// JsonProperty, so they use their own property names in JSON.
        /// </summary>
        public double? Latitude { get; set; }

        public double? Longitude { get; set; }

        [JsonProperty(PropertyName = "adresse")]
        public string Address { get; set; }

        [JsonProperty(PropertyName = "adresseComplémentaire")]
        public string MoreAddress { get; set; }

        [JsonProperty(PropertyName = "codePostal")]
        public string ZipCode { get; set; }

        [JsonProperty(PropertyName = "ville")]
        public string City { get; set; }

        [JsonProperty(PropertyName = "téléphone")]
        public string PhoneNumber { get; set; }

        [JsonProperty(PropertyName = "dateOuverture")]
        public DateTime OpenDate { get; set; }

        [JsonProperty(PropertyName = "dateCloture")]
        public DateTime CloseDate { get; set; }

        [JsonProperty(PropertyName = "dateDebutOnline")]
        public DateTime OnlineDate { get; set; }

        [JsonProperty(PropertyName = "dateFinOnline")]
        public DateTime OfflineDate { get; set; }

        [JsonProperty(PropertyName = "typesDons")]
        public IEnumerable<string> TypeDonation { get; set; }

        [JsonProperty(PropertyName = "infosComplémentaires")]
        public string MoreInformation { get; set; }

        /// <summary>
        /// Stores the sequence as given, without copying or enumerating it, and null is accepted.
        /// </summary>
        [JsonProperty(PropertyName = "créneaux")]
        public IEnumerable<TimeSlots> TimeSlotsList { 
            get => _timeSlotsList;
            set { 
                _timeSlotsList = value;
            }
        }

        [JsonProperty(PropertyName = "grCode")]
        public string GroupCode { get; set; }

        [JsonProperty(PropertyName = "lpCode")]
        public string LpCode { get; set; }

        public string Password { get; set; }

        /// <summary>
        /// Null and empty both count as having no password.
        /// </summary>
        public bool HasPassword => !String.IsNullOrEmpty(Password);

        [JsonProperty(PropertyName = "hidden")]
        public bool IsHidden { get; set; }

        /// <summary>
        /// Being nullable, this stays null when "Publier" is absent, which keeps it distinct from
        /// an explicit false.
        /// </summary>
        [JsonProperty(PropertyName = "Publier")]
        public bool? IsPublishedOnline { get; set; }
        
        public string RegionCode { get; set; }

        /// <summary>
        /// False when the list is null or empty. Any enumerates at most the first item on each
        /// read.
        /// </summary>
        public bool HasCollecteEvenementielle => CollectesEvenementielles != null && CollectesEvenementielles.Any();

        public IEnumerable<Collect> CollectesEvenementielles { get; set; }
    }
}
