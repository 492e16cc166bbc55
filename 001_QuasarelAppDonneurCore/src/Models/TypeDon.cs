/*
 * Describes a donation type (blood, plasma or platelets) with its key, display index, theme
 * colour, icons, and the donation and total visit durations. The static Sang, Plasma and
 * Plaquettes properties build a new instance on every read, and AllTypes lists the three in index
 * order. Equality and hashing go only through Key, so separately built instances of the same type
 * compare equal. IsActive switches the displayed icon and re-raises ImageSource. The duration
 * strings choose an hours, hours-and-minutes or minutes label from the TimeSpan components.
 */
using System;
using System.Collections.Generic;
using Dorbetor.Prileno.Framework.Xamarin.Models;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.Models
{
    public class TypeDon : NotifyPropertyChangedBase
    {
        public const string TYPE_DON_SANG = "Sang";
        public const string TYPE_DON_PLASMA = "Plasma";
        public const string TYPE_DON_PLAQUETTES = "Plaquettes";
        const string IMAGE_SOURCE_INACTIVE = "don_vide.png";

        #region Fields
        bool _isActive = default;
        #endregion // Fields
               
        #region Properties
        public Donation.EDonationType DonationType { get; private set; }

        public string Key { get; private set; }
        public string Name { get; private set; }
        public string FirstPersonLongName
        {
            get
            {
                // Enum values other than the three handled ones give null.
                switch (this.DonationType)
                {
                    case Donation.EDonationType.Sang:
                        return Resources.Labels.DonationTypeBloodFirstPerson;
                    case Donation.EDonationType.Plasma:
                        return Resources.Labels.DonationTypePlasmaFirstPerson;
                    case Donation.EDonationType.Plaquettes:
                        return Resources.Labels.DonationTypePlateletsFirstPerson;
                    default: return null;
                }
            }
        }
        public int Index { get; private set; }
        public Color ThemeColor { get; private set; }
        public TimeSpan Duration { get; private set; }
        public TimeSpan TotalDuration { get; private set; }

        public string DurationString
        {
            get
            {
                // TimeSpan.Hours is the hours component: blood's 10 minutes uses the minutes
                // label, plasma's 1 h 0 min the hours label, and platelets' 1 h 30 min the
                // hours-and-minutes label; the label's format string renders the TimeSpan.
                if (Duration.Hours >= 1)
                {
                    if (Duration.Minutes == 0)
                        return string.Format(Resources.Labels.DonationDurationHours, Duration);
                    else
                        return string.Format(Resources.Labels.DonationDurationHoursMinutes, Duration);
                }
                else
                {
                    return string.Format(Resources.Labels.DonationDurationMinutes, Duration);
                }
            }
        }

        public string TotalDurationString
        {
            get
            {
                // Same rule on the total visit time: blood's 1 h and platelets' 2 h use the hours
                // label, and plasma's 1 h 30 min uses the hours-and-minutes label.
                if (TotalDuration.Hours >= 1)
                {
                    if (TotalDuration.Minutes == 0)
                        return string.Format(Resources.Labels.DonationDurationTotalHours, TotalDuration);
                    else
                        return string.Format(Resources.Labels.DonationDurationTotalHoursMinutes, TotalDuration);
                }
                else
                {
                    return string.Format(Resources.Labels.DonationDurationTotalMinutes, TotalDuration);
                }
            }
        }

        public string ImageSource
        {
            get
            {
                // Inactive types all share one empty icon; active ones use their own
                // ImageSourceActive.
                return IsActive ? ImageSourceActive : IMAGE_SOURCE_INACTIVE;
            }
        }

        public bool IsActive
        {
            get
            {
                return _isActive;
            }
            set
            {
                if (SetProperty(ref _isActive, value, "IsActive"))
                {
                    NotifyPropertyChanged("ImageSource");
                }
            }
        }
        public string ImageSourceActive { get; private set; }
        #endregion // Properties

        #region Methods       

        public override int GetHashCode()
        {
            // Key is set only through the object initialisers of the static builders below.
            return Key.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            // Compares hash codes, so TypeDon.Sang.Equals(TypeDon.Sang) is true even though each
            // read builds a distinct object, since both hash the key "Sang".
            return obj != null && obj.GetHashCode().Equals(GetHashCode());
        }

        #endregion // Methods

        #region Defaults

        /// <summary>
        /// A new object on every read, so IsActive set on one instance does not carry to the next
        /// read.
        /// </summary>
        public static TypeDon Sang
        {
            get
            {
                return new TypeDon()
                {
                    Index = 1,
                    ThemeColor = Color.FromHex("#FFEC202B"),
                    DonationType = Donation.EDonationType.Sang,
                    Key = TYPE_DON_SANG,
                    ImageSourceActive = "ic_blood.png",
                    Name= Resources.Labels.DonationTypeBloodLong,
                    TotalDuration = new TimeSpan(1, 0, 0),
                    Duration = new TimeSpan(0, 10, 0)
                };
            }
        }

        public static TypeDon Plasma
        {
            get
            {
                return new TypeDon()
                {
                    Index = 2,
                    ThemeColor = Color.FromHex("#FFF7931E"),
                    Key = TYPE_DON_PLASMA,
                    DonationType = Donation.EDonationType.Plasma,
                    ImageSourceActive = "ic_plasma.png",
                    Name = Resources.Labels.DonationTypePlasmaLong,
                    TotalDuration = new TimeSpan(1, 30, 0),
                    Duration = new TimeSpan(1, 0, 0),
                };
            }
        }

        public static TypeDon Plaquettes
        {
            get
            {
                return new TypeDon()
                {
                    Index = 3,
                    ThemeColor = Color.FromHex("#FFFFD62C"),
                    Key = TYPE_DON_PLAQUETTES,
                    DonationType = Donation.EDonationType.Plaquettes,
                    ImageSourceActive = "ic_platelet.png",
                    Name = Resources.Labels.DonationTypePlateletsLong,
                    TotalDuration = new TimeSpan(2, 0, 0),
                    Duration = new TimeSpan(1, 30, 0),
                };
            }
        }

        public static IEnumerable<TypeDon> AllTypes
        {
            get
            {
                // Built fresh on every read, in index order 1, 2, 3.
                return new List<TypeDon>()
                {
                    Sang,
                    Plasma,
                    Plaquettes
                };
            }
        }

        #endregion // Defaults


    }
}
