using System;

namespace Quasarel.AppDonneur.Core.Models
{
    /// <summary>
    /// One collect of a place: its id, its first and last dates, its opening hours as text, and
    /// whether it can be booked.
    /// </summary>
    public class PlaceCollectDateTime
    {
        public long Id { get; set; }

        public DateTime Date { get; set; }

        public DateTime EndDate { get; set; }

        public string Horaires { get; set; }

        public bool HasAppointment { get; set; }
    }
}
