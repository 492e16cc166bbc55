/*
 * Donation is one past donation read from JSON, holding its type, date and city, plus display
 * helpers. Type drives a localized label, a colour looked up in a Colors dictionary and an icon
 * image. Changing Type raises change notifications for the colour and the icon. The enum has fixed
 * numeric values, so a numeric typeDon maps by number, e.g. 100000000 to Plasma.
 */
using Newtonsoft.Json;
using Quasarel.AppDonneur.Core.Resources;
using Dorbetor.Prileno.Framework.Xamarin.Models;
using Xamarin.Forms;
using System;

namespace Quasarel.AppDonneur.Core.Models
{
    public class Donation : NotifyPropertyChangedBase
    {
        public enum EDonationType
        {
            Sang = 100000002,
            Plasma = 100000000,
            Plaquettes = 100000001,
            None = 0
        }

        public const string BLOOD_TYPE_STRING = "Sang";
        public const string PLASMA_TYPE_STRING = "Plasma";
        public const string PLATALET_TYPE_STRING = "Plaquette";
        public const string NONE_TYPE_STRING = "None";

        public string IdMDD { get; set; }

        private EDonationType _type;
        /// <summary>
        /// Notifications for MainColor and Icon fire only when SetProperty reports a change, so
        /// setting the same type again raises nothing extra. TypeString gets no notification here.
        /// </summary>
        [JsonProperty(PropertyName = "typeDon")]
        public EDonationType Type {
            get { return _type; }
            set
            {
                if (SetProperty(ref _type, value))
                {
                    NotifyPropertyChanged(nameof(MainColor));
                    NotifyPropertyChanged(nameof(Icon));
                }
            }
        }

        /// <summary>
        /// Any other value, including None, gives null.
        /// </summary>
        [JsonIgnore]
        public string TypeString
        {
            get
            {
                switch (Type)
                {
                    case EDonationType.Sang:
                        return Labels.DonationTypeBlood;
                    case EDonationType.Plasma:
                        return Labels.DonationTypePlasma;
                    case EDonationType.Plaquettes:
                        return Labels.DonationTypePlatelets;
                    default:
                        return null;
                }
            }
        }

        /// <summary>
        /// Each Donation creates its own Colors instance. MainColor reads it by key and casts the
        /// result to Color.
        /// </summary>
        private Colors colors = new Colors();

        [JsonIgnore]
        public Color MainColor
        {
            get
            {
                switch (Type)
                {
                    case EDonationType.Sang:
                        return (Color)colors["DonorRed"];
                    case EDonationType.Plasma:
                        return (Color)colors["OrangePlasma"];
                    case EDonationType.Plaquettes:
                        return (Color)colors["YellowPlatelet"];
                    default:
                        return Color.Black;
                }
            }
        }

        /// <summary>
        /// Lowercases the enum name and overrides two cases: Sang gives "ic_blood" and Plaquettes
        /// gives "ic_platelet". Plasma stays "ic_plasma" and None gives "ic_none". A value outside
        /// the enum would use its number, e.g. "ic_5".
        /// </summary>
        [JsonIgnore]
        public ImageSource Icon
        {
            get
            {
                string iconPath = Type.ToString().ToLower();
                if (Type == EDonationType.Sang)
                {
                    iconPath = "blood";
                }
                if(Type == EDonationType.Plaquettes)
                {
                    iconPath = "platelet";
                }
                return ImageSource.FromFile($"ic_{iconPath}");
            }
        }

        private DateTime _date;
        /// <summary>
        /// Date and Place map to "dateDon" and "villeDon" and raise change notifications through
        /// SetProperty.
        /// </summary>
        [JsonProperty(PropertyName = "dateDon")]
        public DateTime Date {
            get => _date;
            set => SetProperty(ref _date, value);
        }

        private string _place;
        [JsonProperty(PropertyName = "villeDon")]
        public string Place
        {
            get => _place;
            set => SetProperty(ref _place, value);
        }
    }
}
