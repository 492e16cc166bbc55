/*
 * Holds the map search filter values. Each setter goes through SetProperty, so bound controls
 * follow every change. Default builds a new instance on each read, so edits to one caller's filter
 * never reach another's. Its start is today at midnight, and AddMonths clamps the end date, so a
 * start of 31 January ends on the last day of February.
 */
using System;
using Dorbetor.Prileno.Framework.Xamarin.Models;

namespace Quasarel.AppDonneur.Core.Models
{
    /// <summary>
    /// Map search filter, edited two-way by the filter popup.
    /// </summary>
    public class Filter : NotifyPropertyChangedBase
    {
        private DateTime _startDate;
        private DateTime _endDate;
        private bool _giveBlood;
        private bool _givePlasma;
        private bool _givePlatelet;
        private bool _collecte;

        /// <summary>
        /// A new filter each time: every donation type, from today for one month.
        /// </summary>
        public static Filter Default => new Filter
        {
            StartDate = DateTime.Today,
            EndDate = DateTime.Today.AddMonths(1),
            GiveBlood = true,
            GivePlasma = true,
            GivePlatelet = true,
            Collecte = true
        };

        /// <summary>
        /// No check keeps EndDate after StartDate; either setter accepts any date.
        /// </summary>
        public DateTime StartDate { get => _startDate; set => SetProperty(ref _startDate, value); }

        public DateTime EndDate { get => _endDate; set => SetProperty(ref _endDate, value); }

        public bool GiveBlood { get => _giveBlood; set => SetProperty(ref _giveBlood, value); }

        public bool GivePlasma { get => _givePlasma; set => SetProperty(ref _givePlasma, value); }

        public bool GivePlatelet { get => _givePlatelet; set => SetProperty(ref _givePlatelet, value); }

        public bool Collecte { get => _collecte; set => SetProperty(ref _collecte, value); }
    }
}
