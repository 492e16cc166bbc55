/*
 * Groups a set of time slots so they can be shown and selected as one entry, taking the start and
 * end times, donation type string and collecte id from the first slot. The slots are copied into
 * an observable collection at construction. Selection follows ISelectable and drives the
 * foreground and background colours, which are raised again when IsSelected changes. The donation
 * type string is mapped to a TypeDon value, and a slot count label chooses between singular and
 * plural wording.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Quasarel.AppDonneur.Core.Extensions;
using Quasarel.AppDonneur.Core.Interfaces;
using Dorbetor.Prileno.Framework.Xamarin.Models;

namespace Quasarel.AppDonneur.Core.Models
{
    public class TimeSlotsGroup : NotifyPropertyChangedBase, ISelectable
    {

        #region Members

        bool _isSelected;
        ObservableCollection<TimeSlots> _timeSlots;
        System.DateTime _startDateTime;
        System.DateTime? _endDateTime;

        #endregion Members

        #region Constructor
        public TimeSlotsGroup(IEnumerable<TimeSlots> timeSlots)
        {
            // A null sequence leaves TimeSlots null and every header property at its default; an
            // empty one leaves FirstTimeSlot null as well.
            if (timeSlots != null)
            {
                TimeSlots = new ObservableCollection<TimeSlots>(timeSlots);
                FirstTimeSlot = TimeSlots.FirstOrDefault();
                if (null != FirstTimeSlot)
                {
                    // The header values come only from the first slot, so the order the caller
                    // supplies decides which slot's times and type the group shows.
                    StartDateTime = FirstTimeSlot.StartDateTime;
                    EndDatetime = FirstTimeSlot.EndDatetime;
                    TypeDonString = FirstTimeSlot.TypeDonString;
                    IdCollecte = FirstTimeSlot.IdCollecte;
                }
            }
        }
        #endregion Constructor

        #region Properties

        public TimeSlots FirstTimeSlot { get; private set; }

        /// <summary>
        /// Optionnal. If this is not null, this object describes time slots to join a collecte
        /// </summary>
        public int? IdCollecte { get; private set; }

        public ObservableCollection<TimeSlots> TimeSlots
        {
            get
            {
                return _timeSlots;
            }
            set
            {
                // No extra notifications follow a change; AvailableSlotsString is not re-raised
                // here.
                if (SetProperty(ref _timeSlots, value, "TimeSlots"))
                    {
                }
            }
        }

        public string TypeDonString { get; set; }

        #region // ISelectable
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // The colours depend only on IsSelected, so both are re-raised whenever it
                // changes.
                if (SetProperty(ref _isSelected, value, "IsSelected"))
                {
                    NotifyPropertyChanged("ForegroundColor");
                    NotifyPropertyChanged("BackgroundColor");
                }
            }
        }
        #endregion // !ISelectable

        public System.DateTime StartDateTime
        {
            get
            {
                return _startDateTime;
            }
            set
            {
                _startDateTime = value;
            }
        }

        public System.DateTime StartLocalDateTime
        {
            get
            {
                // Converted through the AsLocalDateTime extension on every read.
                return this.StartDateTime.AsLocalDateTime();
            }
        }

        public System.DateTime? EndDatetime
        {
            get
            {
                return _endDateTime;
            }
            set
            {
                _endDateTime = value;
            }
        }

        #region Calculated properties

        public Xamarin.Forms.Color ForegroundColor
        {
            get
            {
                return IsSelected ? Xamarin.Forms.Color.White : (Xamarin.Forms.Color)Xamarin.Forms.Application.Current.Resources["MidnightBlue"];
            }
        }

        public Xamarin.Forms.Color BackgroundColor
        {
            get
            {
                return IsSelected ? (Xamarin.Forms.Color)Xamarin.Forms.Application.Current.Resources["MidnightBlue"] : Xamarin.Forms.Color.Transparent;
            }
        }

        /// <summary>
        /// Exact, case-sensitive comparison with the same literal that TypeDon uses for blood.
        /// </summary>
        public bool IsTypeBlood
        {
            get
            {
                return TypeDonString == "Sang";
            }
        }

        public bool IsTypePlasma
        {
            get
            {
                return TypeDonString == "Plasma";
            }
        }

        public bool IsTypePlaquettes
        {
            get
            {
                return TypeDonString == "Plaquettes";
            }
        }

        /// <summary>
        /// Plasma and platelets are matched first; any other string, including null or "plasma" in
        /// lower case, maps to blood.
        /// </summary>
        public TypeDon TypeDon
        {
            get
            {
                if (this.IsTypePlasma)
                {
                    return TypeDon.Plasma;
                }
                else if (this.IsTypePlaquettes)
                {
                    return TypeDon.Plaquettes;
                }
                else
                {
                    return TypeDon.Sang;
                }
            }
        }

        public string AvailableSlotsString
        {
            get
            {
                // A null collection makes the lifted comparison false and falls to the plural
                // branch with a count of 0; a count of 0 or 1 uses the singular label, 2 or more
                // the plural one.
                if (_timeSlots?.Count <= 1)
                {
                    return string.Format(Resources.Labels.CalendarNumberSlotAvailable, this.TimeSlots?.Count ?? 0);
                }
                else
                {
                    return string.Format(Resources.Labels.CalendarNumberSlotsAvailable,  this.TimeSlots?.Count ?? 0);
                }
            }
        }


        #endregion Calculated properties

        #endregion Properties

    }
}
