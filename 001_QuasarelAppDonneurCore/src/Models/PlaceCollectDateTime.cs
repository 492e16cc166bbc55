using System;

namespace Quasarel.AppDonneur.Core.Models
{
    /// <summary>
    /// One collect session of a place: its id, its opening and closing times, and whether it can
    /// be booked.
    /// </summary>
    public class PlaceCollectDateTime
    {
        public long Id { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public bool HasAppointment { get; set; }
    }
}
