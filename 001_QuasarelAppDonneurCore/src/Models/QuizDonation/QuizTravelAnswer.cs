/*
 * Holds one travel declaration for the quiz: country, region, return date and the
 * contre-indications that apply to it. Eligibility is derived from the contre-indications alone:
 * none means eligible. The colour, icon and eligibility date shown to the user are all computed
 * from that flag, with EligibilityDate also depending on the return date. Setters and the
 * collection-changed handler raise change notifications for these derived properties, because they
 * have no fields of their own and would otherwise not refresh.
 */
using Quasarel.AppDonneur.Core.Extensions;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Collections.Specialized;
using Dorbetor.Prileno.Framework.Xamarin.Models;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.Models.QuizDonation
{
    public class QuizTravelAnswer : NotifyPropertyChangedBase
    {
        ObservableCollection<ContreIndication> _contreIndications;
        ContreIndicationCountry _country;
        ContreIndicationRegion _region;
        DateTime _dateRetour;

        public bool IsEligible
        {
            // A null collection and an empty one both mean eligible.
            get { return ContreIndications == default || !ContreIndications.Any(); }
        }

        public ContreIndicationCountry Country
        {
            get { return _country; }
            set { SetProperty(ref _country, value, "Country"); }
        }

        public ContreIndicationRegion Region
        {
            get { return _region; }
            set
            {
                SetProperty(ref _region, value, "Region");
            }
        }

        public DateTime ReturnDate
        {
            get { return _dateRetour; }
            set
            {
                if (SetProperty(ref _dateRetour, value, "ReturnDate"))
                {
                    // The return date only changes the eligibility date, but IsEligible and the
                    // icon are re-raised with it.
                    NotifyPropertyChanged("IsEligible");
                    NotifyPropertyChanged("EligibiltyImageSource");
                    NotifyPropertyChanged("EligibilityDate");
                }
            }
        }

        public ObservableCollection<ContreIndication> ContreIndications
        {
            get { return _contreIndications; }
            set
            {
                // The collection-changed handler is passed along so additions or removals inside
                // the collection also re-raise eligibility.
                if (SetINotifyCollectionChangedProperty(ref _contreIndications, value, ContreIndications_CollectionChanged, "ContreIndications"))
                {
                    NotifyPropertyChanged("IsEligible");
                    NotifyPropertyChanged("EligibiltyImageSource");
                    NotifyPropertyChanged("EligibilityDate");
                    NotifyPropertyChanged("EligibiltyBackgroundColor");
                    NotifyPropertyChanged("EligibiltyTextColor");
                }
            }
        }

        /// <summary>
        /// Raised for changes inside the current collection.
        /// </summary>
        private void ContreIndications_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged("IsEligible");
            NotifyPropertyChanged("EligibiltyImageSource");
        }

        public string EligibiltyImageSource => IsEligible ? "ic_checkmark_midnight_blue_inverted.png" : "ic_warning.png";

        public Color EligibiltyBackgroundColor => IsEligible ? (Color)Application.Current.Resources["DonorLightBlue"] : (Color)Application.Current.Resources["DonorLightRed"];

        public Color EligibiltyTextColor => IsEligible ? (Color)Application.Current.Resources["MidnightBlue"] : (Color)Application.Current.Resources["DonorRed"];

        /// <summary>
        /// Both Country and Region must be set before this is read.
        /// </summary>
        public string PlaceString => Country.CountryName + ", " + Region.RegionName;

        /// <summary>
        /// The label's format string decides how the return date is rendered.
        /// </summary>
        public string ReturnDateString => string.Format(Resources.Labels.QuizTravelReturnDate, this.ReturnDate);

        public DateTime EligibilityDate
        {
            get
            {
                // Eligible gives today's date; otherwise the return date plus the largest delay
                // among the contre-indications, so delays of 28 and 120 days give the return date
                // plus 120 days, keeping its time of day.
                return IsEligible ? DateTime.Now.Date : ReturnDate + ContreIndications.Max(ci => ci.DelayTimeSpan);
            }
        }
    }
}
