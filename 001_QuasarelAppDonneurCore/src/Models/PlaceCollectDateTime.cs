using System;
using Newtonsoft.Json;

namespace Quasarel.AppDonneur.Core.Models
{
    /// <summary>
    /// One collect of a place: its id, its first and last dates, its days and opening hours as
    /// text, whether it can be booked, and its place (the details list shows the place's
    /// donation types on each collect).
    /// </summary>
    public class PlaceCollectDateTime
    {
        public long Id { get; set; }

        public DateTime Date { get; set; }

        public DateTime EndDate { get; set; }

        public string Horaires { get; set; }

        public bool HasAppointment { get; set; }

        public bool IsPrivate { get; set; }

        [JsonIgnore]
        public Place Place { get; set; }
    }
}
