/*
 * Lets the user pick a country, then possibly a region, and shows the travel contraindications
 * that apply. Setting SelectedContreIndicationCountry runs CountrySelectedCommand, which loads
 * that country's regions and its country-level contraindications. Setting
 * SelectedContreIndicationRegion runs RegionSelectedCommand, which reloads the list for that
 * region. When a country has no regions, a single AllRegions entry is inserted and selected so the
 * chain still completes. The visibility flags are derived from the selections and the lists and
 * are re-raised by each setter that affects them; the page text comes from an embedded HTML file.
 */
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Models.Parameters;
using Quasarel.AppDonneur.Core.Resources;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.ViewModels.Core;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.ViewModels
{
    public class ContraindicationViewModel : QuasarelViewModelBase<ContreIndicationViewModelParameter>
    {
        #region Fields
        private readonly IPopupService _popupService;
        private readonly INavigationService _navigationService;
        private readonly IContreIndicationService _contreIndicationService;
        private readonly IEmbeddedResourcesService _embeddedResourcesService;

        private ObservableCollection<ContreIndicationCountry> _contreIndicationCountryList;
        private ContreIndicationCountry _selectedContreIndicationCountry;

        private ObservableCollection<ContreIndicationRegion> _contreIndicationRegionList;
        private ContreIndicationRegion _selectedContreIndicationRegion;

        private ObservableCollection<ContreIndication> _contreIndicationsList;

        /// <summary>
        /// Holds the last HTML source built by WebViewSource; it starts empty and is replaced on
        /// every read of that property.
        /// </summary>
        private HtmlWebViewSource m_WebViewSource = new HtmlWebViewSource { Html = string.Empty };

        public ContraindicationViewModel(ILogProvider logProvider,
            INavigationService navigationService,
            IContreIndicationService contreIndicationService,
            IPopupService popupService,
            IEmbeddedResourcesService embeddedResourcesService) : base(logProvider, navigationService)
        {
            _popupService = popupService;
            _navigationService = navigationService;
            _contreIndicationService = contreIndicationService;
            _embeddedResourcesService = embeddedResourcesService;
        }
        #endregion

        #region BaseViewModel override
        public override string AnalyticsViewName => "Contre-indications voyages";
        #endregion

        #region Properties

        public ObservableCollection<ContreIndicationCountry> ContreIndicationCountryList
        {
            get => _contreIndicationCountryList;
            set => SetProperty(ref _contreIndicationCountryList, value);
        }

        /// <summary>
        /// Only when SetProperty reports a change does this re-raise the four flags that depend on
        /// the country and then run the region load.
        /// </summary>
        public ContreIndicationCountry SelectedContreIndicationCountry
        {
            get => _selectedContreIndicationCountry;
            set
            {
                if (SetProperty(ref _selectedContreIndicationCountry, value))
                {
                    NotifyPropertyChanged(nameof(IsDetailsVisible));
                    NotifyPropertyChanged(nameof(IsEmptyMessageVisible));
                    NotifyPropertyChanged(nameof(IsSelectRegionMessageVisible));
                    NotifyPropertyChanged(nameof(IsContreIndicationRegionEnabled));

                    CountrySelectedCommand.Execute(null);
                }
            }
        }

        public ObservableCollection<ContreIndicationRegion> ContreIndicationRegionList
        {
            get => _contreIndicationRegionList;
            set
            {
                // RegionListChanged is handed over together with the collection so the flags that
                // read the region contents can be refreshed; replacing the whole list raises them
                // here as well.
                if (SetINotifyCollectionChangedProperty(ref _contreIndicationRegionList, value, RegionListChanged))
                {
                    NotifyPropertyChanged(nameof(IsSelectRegionMessageVisible));
                    NotifyPropertyChanged(nameof(IsContreIndicationRegionVisible));
                    NotifyPropertyChanged(nameof(IsContreIndicationRegionEnabled));
                }
            }
        }

        /// <summary>
        /// Any change, including a reset to null, runs RegionSelectedCommand; the load it starts
        /// does nothing when the region or its code is null.
        /// </summary>
        public ContreIndicationRegion SelectedContreIndicationRegion
        {
            get => _selectedContreIndicationRegion;
            set
            {
                if (SetProperty(ref _selectedContreIndicationRegion, value))
                {
                    NotifyPropertyChanged(nameof(IsDetailsVisible));
                    NotifyPropertyChanged(nameof(IsEmptyMessageVisible));
                    NotifyPropertyChanged(nameof(IsSelectRegionMessageVisible));

                    RegionSelectedCommand.Execute(null);
                }
            }
        }

        public ObservableCollection<ContreIndication> ContreIndicationsList
        {
            get => _contreIndicationsList;
            set
            {
                if (SetProperty(ref _contreIndicationsList, value))
                {
                    NotifyPropertyChanged(nameof(IsEmptyMessageVisible));
                    NotifyPropertyChanged(nameof(IsSelectRegionMessageVisible));
                }
            }
        }

        public bool IsContreIndicationRegionVisible
        {
            get => ContreIndicationRegionList?.Count > 0;
        }

        /// <summary>
        /// The region picker is enabled once a country is chosen, unless the region list holds
        /// exactly one entry whose code is null or empty. Example: if a country with no regions
        /// gets only the AllRegions entry and that entry's code is empty, the picker is disabled;
        /// with two regions it stays enabled.
        /// </summary>
        public bool IsContreIndicationRegionEnabled
        {
            get =>
                SelectedContreIndicationCountry != null
                && (ContreIndicationRegionList?.Count != 1
                || !string.IsNullOrEmpty(ContreIndicationRegionList?.FirstOrDefault()?.RegionCode));
        }

        public bool IsDetailsVisible
        {
            get => SelectedContreIndicationRegion != null
                || SelectedContreIndicationCountry != null;
        }

        /// <summary>
        /// Shown only when a country is chosen, no contraindications are listed, and the region
        /// prompt is not showing, so these two messages never appear together.
        /// </summary>
        public bool IsEmptyMessageVisible
        {
            get
            {
                return !IsSelectRegionMessageVisible
                    && (ContreIndicationsList == null || !ContreIndicationsList.Any())
                    && SelectedContreIndicationCountry != null;
            }
        }

        /// <summary>
        /// Requires at least one region with a non-null code, so a list holding only entries with
        /// null codes never prompts. Example: a country whose regions have codes, whose own list
        /// came back empty and with no region chosen, shows the prompt; it hides as soon as a
        /// region is picked or the list holds an entry.
        /// </summary>
        public bool IsSelectRegionMessageVisible
        {
            get
            {
                return SelectedContreIndicationCountry != null
                    && ContreIndicationRegionList != null
                    && ContreIndicationRegionList.Any(r => r.RegionCode != null)
                    && SelectedContreIndicationRegion == null
                    && (ContreIndicationsList == null || !ContreIndicationsList.Any());
            }
        }

        #endregion

        #region BaseViewModel overrides

        public override string Title => Labels.ContreIndicationTitle;

        /// <summary>
        /// Replaces the base's data-load error text with the contraindication-specific label.
        /// </summary>
        public override string DataLoadErrorMessage => Labels.ContreIndicationsNoData;

        /// <summary>
        /// Each read reloads the embedded HTML and replaces the ASSETS_ROOT token with the
        /// platform's asset location. That is the Android asset folder URL on Android, and an empty
        /// string on iOS, on UWP and on any other platform.
        /// </summary>
        public HtmlWebViewSource WebViewSource
        {
            get
            {
                var assetPath = string.Format("Quasarel.AppDonneur.Core.Assets.ContreIndications.contre_indications.html");
                var value = _embeddedResourcesService.GetFileContent(assetPath);

                var assetsRoot = string.Empty;
                switch (Device.RuntimePlatform)
                {
                    case Device.Android:
                        assetsRoot = "file:///android_asset/";
                        break;
                    case Device.iOS:
                        assetsRoot = string.Empty;
                        break;
                    case Device.UWP:
                        assetsRoot = string.Empty;
                        break;
                }

                value = value.Replace("{{{ASSETS_ROOT}}}", assetsRoot);

                m_WebViewSource = new HtmlWebViewSource { Html = value };

                return m_WebViewSource;
            }
        }
        #endregion

        #region Commands

        /// <summary>
        /// Each read builds a new Command; these are executed by the selection setters above.
        /// </summary>
        public ICommand CountrySelectedCommand => new Command(async () => await LoadCountryRegionsAsync());

        public ICommand RegionSelectedCommand => new Command(async () => await LoadRegionContreIndicationsAsync());

        #endregion

        #region Public methods

        public override async Task InitializeAfterNavigationAsync()
        {
            await ProcessDataLoad(LoadCountryList);
        }

        public override Task InitializeBeforeNavigationAsync()
        {
            return Task.CompletedTask;
        }

        public async Task LoadCountryRegionsAsync()
        {
            await ProcessDataLoad(LoadCountryRegionsInternalAsync);
        }

        public async Task LoadRegionContreIndicationsAsync()
        {
            await ProcessDataLoad(LoadRegionContreIndicationsInternalAsync);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Clears both selections and the list before fetching countries so no stale data is shown.
        /// Then, if the navigation parameter names a country in the list, it selects the first
        /// matching entry, which starts the region load.
        /// </summary>
        private async Task LoadCountryList()
        {
            SelectedContreIndicationCountry = null;
            SelectedContreIndicationRegion = null;
            ContreIndicationsList = null;
            ContreIndicationCountryList = new ObservableCollection<ContreIndicationCountry>(await _contreIndicationService.GetCountryListAsync());

            if (Parameter?.CountryCode != null
                && ContreIndicationCountryList != null
                && ContreIndicationCountryList.Any(c => c.CountryCode == Parameter.CountryCode))
            {
                SelectedContreIndicationCountry = ContreIndicationCountryList.FirstOrDefault(c => c.CountryCode == Parameter.CountryCode);
            }
        }

        /// <summary>
        /// The region is reset first so the previous country's region does not carry over; the
        /// country code serves both for the region list and for the country-level
        /// contraindications.
        /// </summary>
        private async Task LoadCountryRegionsInternalAsync()
        {
            SelectedContreIndicationRegion = null;

            if (SelectedContreIndicationCountry != null)
            {
                ContreIndicationRegionList = new ObservableCollection<ContreIndicationRegion>(await _contreIndicationService.GetCountryRegionListAsync(SelectedContreIndicationCountry.CountryCode));
                ContreIndicationsList = new ObservableCollection<ContreIndication>(await _contreIndicationService.GetContreIndicationListAsync(SelectedContreIndicationCountry.CountryCode));
                // Example: a country with no regions gets a list of one AllRegions entry, selected
                // at once, which runs the region load; that load fetches nothing new unless the
                // entry has a code.
                if (ContreIndicationRegionList == null || !ContreIndicationRegionList.Any())
                {
                    ContreIndicationRegionList = new ObservableCollection<ContreIndicationRegion> { ContreIndicationRegion.AllRegions };
                    SelectedContreIndicationRegion = ContreIndicationRegionList[0];
                }
            }
        }

        /// <summary>
        /// Uses the same service call as the country-level list, passing the region code; a null
        /// region or code leaves the country-level list in place.
        /// </summary>
        private async Task LoadRegionContreIndicationsInternalAsync()
        {
            if (SelectedContreIndicationRegion?.RegionCode != null)
            {
                ContreIndicationsList = new ObservableCollection<ContreIndication>(await _contreIndicationService.GetContreIndicationListAsync(SelectedContreIndicationRegion.RegionCode));
            }
        }

        /// <summary>
        /// Handles change events from the region collection, refreshing the two flags that read its
        /// contents.
        /// </summary>
        private void RegionListChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            NotifyPropertyChanged(nameof(IsSelectRegionMessageVisible));
            NotifyPropertyChanged(nameof(IsContreIndicationRegionVisible));
        }

        #endregion Private methods
    }
}
