/*
 * DonationInformation summarizes donations of one type: a title, a count, the next possible date
 * and its text, and the donation list. Type is fixed by the constructor and, as in Donation,
 * selects the colour and icon. Settable values go through SetProperty. CopyForm copies them from
 * another instance through those same setters, so each copied value raises its own notification
 * when it changes.
 */
using Quasarel.AppDonneur.Core.Resources;
using Newtonsoft.Json;
using Dorbetor.Prileno.Framework.Xamarin.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.Models
{
    public class DonationInformation : NotifyPropertyChangedBase
    {
        public DonationInformation(string title, Donation.EDonationType donationType)
        {
            Title = title;
            Type = donationType;
        }

        /// <summary>
        /// The setter is private, so only the constructor assigns it, and CopyForm leaves it
        /// unchanged.
        /// </summary>
        public Donation.EDonationType Type { get; private set; }

        private string _title;
        public string Title 
        { 
            get => _title;
            set => SetProperty(ref _title, value); 
        }

        private int _numberOfDonation = 0;

        public int NumberOfDonation 
        { 
            get => _numberOfDonation;
            set => SetProperty(ref _numberOfDonation, value); 
        }

        private DateTime? _dateNextDonation;

        public DateTime? DateNextDonation
        {
            get => _dateNextDonation;
            set => SetProperty(ref _dateNextDonation, value);
        }

        private Colors _colors = new Colors();

        /// <summary>
        /// Same mapping as Donation.MainColor: the three donation types read named colours and
        /// anything else is black.
        /// </summary>
        public Color MainColor
        {
            get
            {
                switch (Type)
                {
                    case Donation.EDonationType.Sang:
                        return (Color)_colors["DonorRed"];
                    case Donation.EDonationType.Plasma:
                        return (Color)_colors["OrangePlasma"];
                    case Donation.EDonationType.Plaquettes:
                        return (Color)_colors["YellowPlatelet"];
                    default:
                        return Color.Black;
                }
            }
        }

        /// <summary>
        /// Icon names follow the lowercased type, with Sang as "ic_blood" and Plaquettes as
        /// "ic_platelet".
        /// </summary>
        public ImageSource Icon
        {
            get
            {
                string iconPath = Type.ToString().ToLower();
                if (Type == Donation.EDonationType.Sang)
                {
                    iconPath = "blood";
                }
                if(Type == Donation.EDonationType.Plaquettes)
                {
                    iconPath = "platelet";
                }
                return ImageSource.FromFile($"ic_{iconPath}");
            }
        }

        private IEnumerable<Donation> _donations = Enumerable.Empty<Donation>();

        /// <summary>
        /// Each read builds a new sequence ordered newest first, and a null value set here is
        /// returned as null. Sorting is deferred, so changes to the underlying collection show on
        /// the next enumeration.
        /// </summary>
        public IEnumerable<Donation> Donations 
        { 
            get => _donations?.OrderByDescending(x => x.Date); 
            set => SetProperty(ref _donations, value);
        }

        private string _dateNextDonationString;

        public string DateNextDonationString
        {
            get => _dateNextDonationString;
            set => SetProperty(ref _dateNextDonationString, value);
        }

        /// <summary>
        /// Copies every value except Type. Donations receives the source's sorted sequence, which
        /// still enumerates the source's underlying collection.
        /// </summary>
        public void CopyForm(DonationInformation donation)
        {
            Title = donation.Title;
            NumberOfDonation = donation.NumberOfDonation;
            DateNextDonation = donation.DateNextDonation;
            Donations = donation.Donations;
            DateNextDonationString = donation.DateNextDonationString;
        }
    }
}
