/*
 * Selectable donation appointment slot read from JSON. The start and end strings pass through
 * DateTimeExtensions.SetDateTime into DateTime backing fields. Local-time views, an estimated end
 * based on donation type and display strings are derived from those fields. IsSelected drives the
 * foreground and background colors and raises change notifications for both.
 */
using Quasarel.AppDonneur.Core.Extensions;
using Quasarel.AppDonneur.Core.Interfaces;
using Newtonsoft.Json;
using Dorbetor.Prileno.Framework.Xamarin.Models;
using System;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.Models
{
    public class TimeSlots : NotifyPropertyChangedBase, ISelectable
    {
        #region Fields

        private string _startDateTimeString;
        private string _endDateTimeString;
        private DateTime _startDateTime;
        private DateTime? _endDateTime;
        private bool _isSelected;
        #endregion

        public int ID { get; set; }

        [JsonIgnore]
        public int? IdCollecte { get; set; }

        [JsonProperty(PropertyName = "dateHeureFin")]
        public string EndDatetimeString 
        {
            get => _endDateTimeString;
            // Both backing fields go by ref to SetDateTime, so the DateTime end is derived from
            // the incoming string there rather than in this class.
            set => DateTimeExtensions.SetDateTime(ref _endDateTimeString, ref _endDateTime, value);
        }

        [JsonProperty(PropertyName = "dateHeureDébut")]
        public string StartDateTimeString
        {
            get => _startDateTimeString;
            set => DateTimeExtensions.SetDateTime(ref _startDateTimeString, ref _startDateTime, value);
        }

        /// <summary>
        /// Writes only the DateTime field. StartDateTimeString is left as it was, so the two can
        /// drift apart.
        /// </summary>
        [JsonIgnore]
        public DateTime StartDateTime { 
            get => _startDateTime;
            set => _startDateTime = value;
        }

        [JsonIgnore]
        public DateTime? EndDatetime
        {
            get => _endDateTime;
            set => _endDateTime = value;
        }

        [JsonProperty(PropertyName = "estDisponible")]
        public bool IsAvailable { get; set; }

        [JsonProperty(PropertyName = "typeDon")]
        public string TypeDonString { get; set; }

        [JsonProperty(PropertyName = "estHeureFixe")]
        public bool IsFixedHours { get; set; }

        /// <summary>
        /// When there is no end time, the end is estimated from the local start by donation type.
        /// For a 10:00 start, "Sang" gives 10:45 and "Plasma" gives 11:30. "Plaquettes" or any
        /// other string gives 12:00.
        /// </summary>
        [JsonIgnore]
        public DateTime DefaultEndLocalDatetime
        {
            get
            {
                DateTime end;
                if(!EndLocalDatetime.HasValue)
                {
                    if(IsTypeBlood)
                    {
                        end = StartLocalDateTime.AddMinutes(45);
                    }
                    else if(IsTypePlasma)
                    {
                        end = StartLocalDateTime.AddMinutes(90);
                    }
                    else
                    {
                        end = StartLocalDateTime.AddMinutes(120);
                    }
                }
                else
                {
                    end = EndLocalDatetime.GetValueOrDefault();
                }

                return end;
            }
        }

        [JsonIgnore]
        public DateTime StartLocalDateTime => StartDateTime.AsLocalDateTime();

        [JsonIgnore]
        public DateTime? EndLocalDatetime => EndDatetime.AsLocalDateTime();

        /// <summary>
        /// La collecte est un don de sang
        /// </summary>
        public bool IsTypeBlood
        {
            get
            {
                // These type checks are exact, case-sensitive string comparisons. A null or
                // differently spelled TypeDonString makes all three false.
                return TypeDonString == "Sang";
            }
        }

        /// <summary>
        /// La collecte est un don de plasma
        /// </summary>
        public bool IsTypePlasma
        {
            get
            {
                return TypeDonString == "Plasma";
            }
        }

        /// <summary>
        /// La collecte est un don de plasquettes
        /// </summary>
        public bool IsTypePlaquettes
        {
            get
            {
                return TypeDonString == "Plaquettes";
            }
        }

        /// <summary>
        /// Any value other than "Plasma" or "Plaquettes", including null, maps to Sang.
        /// </summary>
        public TypeDon TypeDon
        {
            get
            {
                if (IsTypePlasma)
                {
                    return TypeDon.Plasma;
                }
                else if (IsTypePlaquettes) { 
                    return TypeDon.Plaquettes;
                }
                else
                {
                    return TypeDon.Sang;
                }
            }
        }

        [JsonIgnore]
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // Both colors are computed from IsSelected, so their change notices are raised
                // only when the selection actually changes.
                if(SetProperty(ref _isSelected, value))
                {
                    NotifyPropertyChanged(nameof(ForegroundColor));
                    NotifyPropertyChanged(nameof(BackgroundColor));
                }
            }
        }

        [JsonIgnore]
        public Color ForegroundColor => IsSelected ? Color.White : (Color)Application.Current.Resources["MidnightBlue"];
        [JsonIgnore]
        public Color BackgroundColor => IsSelected ? (Color)Application.Current.Resources["MidnightBlue"] : Color.Transparent;

        /// <summary>
        /// Concatenates the collection id, the start time as "yyyy-MM-dd HH:mm" and the type string
        /// with no separators. A null IdCollecte contributes nothing. It uses StartDateTime, not
        /// the local view.
        /// </summary>
        public string GroupingKey => $"{IdCollecte}{StartDateTime.ToString("yyyy-MM-dd HH:mm")}{TypeDonString}";

        /// <summary>
        /// Uses the stored StartDateTime and EndDatetime, not the local-time views.
        /// </summary>
        public override string ToString()
        {
            string dateString = StartDateTime.ToString("H:mm");
            if (!IsFixedHours)
            {
                // For slots without fixed hours, a second line "à " plus the end time is added. A
                // null end leaves that line as just "à ".
                dateString = dateString + Environment.NewLine + "à " + EndDatetime?.ToString("H:mm");
            }
            // Every colon becomes "h", so a 9:05 start displays as "9h05".
            return dateString.Replace(':', 'h');
        }
    }
}
