using System;
using System.Collections.Generic;
using System.Linq;
using Dorbetor.Prileno.Framework.Xamarin.Models;
using Quasarel.AppDonneur.Core.Controls;
using Xamarin.Forms.Maps;

namespace Quasarel.AppDonneur.Core.Models
{
    /// <summary>
    /// The places of one group code, shown as one pin and one row of the map list. The flags set
    /// on the places (donation types, fixed site, booking) are carried into the group.
    /// </summary>
    public class PlacesGroup : NotifyPropertyChangedBase
    {
        private bool _isMapLocked;

        public PlacesGroup(Place place) : this(new[] { place }) { }

        public PlacesGroup(IEnumerable<Place> places)
        {
            PlacesList = places.ToList();
        }

        public IEnumerable<Place> PlacesList { get; }

        private Place First => PlacesList.FirstOrDefault();

        /// <summary>
        /// Identifies the group between two searches.
        /// </summary>
        public string GroupingKey => First?.GroupCode;

        /// <summary>
        /// A locked group stays on the map whatever the filter and the searched zone.
        /// </summary>
        public bool IsMapLocked { get => _isMapLocked; set => SetProperty(ref _isMapLocked, value); }

        public bool GiveBlood => PlacesList.Any(p => p.GiveBlood);

        public bool GivePlasma => PlacesList.Any(p => p.GivePlasma);

        public bool GivePlatelet => PlacesList.Any(p => p.GivePlatelet);

        public bool IsFixed => PlacesList.Any(p => p.IsFixed);

        public bool IsRdv => PlacesList.Any(p => p.IsRdv);

        public string RegionName => First?.RegionName;

        public string City => First?.City;

        public string Description => First?.Name;

        public double Distance => First?.Distance ?? 0;

        /// <summary>
        /// Days and hours of the group's next collect, e.g. "12/03/2026 08:30-12:30"; empty when
        /// none is known.
        /// </summary>
        public string DisplaybleDateTimeConcat
        {
            get
            {
                var next = PlacesList.SelectMany(p => p.Collections ?? Enumerable.Empty<PlaceCollectDateTime>())
                    .Where(c => c.EndDate >= DateTime.Today)
                    .OrderBy(c => c.Date)
                    .FirstOrDefault();
                return next?.Horaires ?? string.Empty;
            }
        }

        public bool HasDisplayableDateTime => !string.IsNullOrEmpty(DisplaybleDateTimeConcat);

        public Position GetPosition() => new Position(First?.Latitude ?? 0, First?.Longitude ?? 0);

        /// <summary>
        /// Pin of the group; its BindingContext is the group. Red when a place can be booked
        /// online.
        /// </summary>
        public CustomPin GetPin()
        {
            return new CustomPin
            {
                Position = GetPosition(),
                Label = First?.Name,
                Address = First?.FullAddress,
                TypeDuLieu = IsRdv ? CustomPin.TypePin.Red : CustomPin.TypePin.Blue,
                BindingContext = this
            };
        }
    }
}
