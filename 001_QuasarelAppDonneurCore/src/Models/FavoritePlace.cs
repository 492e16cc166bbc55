using Dorbetor.Prileno.Framework.Xamarin.Models;

namespace Quasarel.AppDonneur.Core.Models
{
    /// <summary>
    /// A donor's favourite collection site (JSON names are the property names). Place and
    /// MakeAppointments are filled in by the favourites screen.
    /// </summary>
    public class FavoritePlace : NotifyPropertyChangedBase
    {
        private Place _place;
        private bool _makeAppointments;

        public string GroupCode { get; set; }

        public string LpCode { get; set; }

        public string RegionCode { get; set; }

        public string Name { get; set; }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public Place Place
        {
            get => _place;
            set
            {
                if (SetProperty(ref _place, value))
                {
                    NotifyPropertyChanged(nameof(IsPlaceVisible));
                    NotifyPropertyChanged(nameof(PlaceName));
                    NotifyPropertyChanged(nameof(PlaceCity));
                    NotifyPropertyChanged(nameof(PlaceFullAddress));
                }
            }
        }

        /// <summary>
        /// True when a collect of this place can be booked.
        /// </summary>
        public bool MakeAppointments { get => _makeAppointments; set => SetProperty(ref _makeAppointments, value); }

        public bool IsPlaceVisible => Place != null;

        public string PlaceName => Place?.Name ?? Name;

        public string PlaceCity => Place?.City;

        public string PlaceFullAddress => Place?.FullAddress;
    }
}
