using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Quasarel.AppDonneur.Core.Models
{
    /// <summary>
    /// Collection site as read from the map service (JSON names are the property names). Also
    /// built from a booking collect or a favourite place, and kept inside a saved appointment.
    /// </summary>
    public class Place
    {
        private string _fullAddress;

        public Place() { }

        /// <summary>
        /// Reverse of Collect(PlaceCollectDateTime, Place): the collect is kept as the booking
        /// entry, and the site fields are copied from it.
        /// </summary>
        public Place(Collect collect)
        {
            RdvCollectQUASAREL = collect;
            RegionCode = collect.RegionCode;
            GroupCode = collect.GroupCode;
            LpCode = collect.LpCode;
            IsFixed = collect.IsFixed;
            Name = collect.Name;
            Latitude = collect.Latitude ?? 0;
            Longitude = collect.Longitude ?? 0;
            Address1 = collect.Address;
            Address2 = collect.MoreAddress;
            City = collect.City;
            ZipCode = collect.ZipCode;
            PhoneNumber = collect.PhoneNumber;
            var types = collect.TypeDonation ?? Enumerable.Empty<string>();
            GiveBlood = types.Contains(Donation.BLOOD_TYPE_STRING);
            GivePlasma = types.Contains(Donation.PLASMA_TYPE_STRING);
            // Collect slots spell it "Plaquettes".
            GivePlatelet = types.Any(t => t != null && t.StartsWith(Donation.PLATALET_TYPE_STRING));
        }

        public Place(FavoritePlace favoritePlace)
        {
            RegionCode = favoritePlace.RegionCode;
            GroupCode = favoritePlace.GroupCode;
            LpCode = favoritePlace.LpCode;
            Name = favoritePlace.Name;
            Latitude = favoritePlace.Latitude;
            Longitude = favoritePlace.Longitude;
        }

        public int? Id { get; set; }

        public string RegionCode { get; set; }

        public string RegionName { get; set; }

        public string GroupCode { get; set; }

        public string LpCode { get; set; }

        public string Name { get; set; }

        public string Address1 { get; set; }

        public string Address2 { get; set; }

        public string ZipCode { get; set; }

        public string City { get; set; }

        public string PhoneNumber { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        /// <summary>
        /// The address as sent; when none is sent it is built from the address lines, zip code
        /// and city.
        /// </summary>
        public string FullAddress
        {
            get => _fullAddress ?? string.Join(" ", new[] { Address1, Address2, ZipCode, City }.Where(s => !string.IsNullOrWhiteSpace(s)));
            set => _fullAddress = value;
        }

        [JsonIgnore]
        public string CompleteAddress => FullAddress;

        public string RushHour { get; set; }

        public string Site { get; set; }

        public double Distance { get; set; }

        public bool IsFixed { get; set; }

        public bool GiveBlood { get; set; }

        public bool GivePlasma { get; set; }

        public bool GivePlatelet { get; set; }

        public IEnumerable<PlaceCollectDateTime> Collections { get; set; }

        public IEnumerable<DaySchedule> WeeklySchedule { get; set; }

        /// <summary>
        /// Collect that can be booked online for this site, if any.
        /// </summary>
        public Collect RdvCollectQUASAREL { get; set; }

        [JsonIgnore]
        public bool IsRdv => RdvCollectQUASAREL != null;

        public bool IsPrivatePlaceVisible { get; set; }

        public bool IsPlanningUnAccessible { get; set; }

        public bool DatesMauvaises { get; set; }

        public string DatesMauvaisesLibelle { get; set; }
    }
}
