/*
 * Navigation data for the appointment calendar: whether to book or edit, the appointment and
 * place, plus optional collection id, region, group and other codes, date bounds and donation
 * type.
 */
using System;

namespace Quasarel.AppDonneur.Core.Models.Parameters
{
    public class CalendarViewModelParameter
    {
        /// <summary>
        /// NewRdv is the first member, so Action defaults to NewRdv when never set.
        /// </summary>
        public enum RdvAction
        {
            NewRdv,
            EditRdv
        }

        public CalendarViewModelParameter()
        {
        }

        public RdvAction Action { get; set; }

        public Appointment Appointment { get; set; }
        public Place Place { get; set; }

        public int? IdCollecte { get; set; }
        public string RegionCode { get; set; }
        public string GroupCode { get; set; }
        public string LpCode { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public string TypeDon { get; set; }
    }
}
