/*
 * Reads and stores the personal-data consent settings in the device cache under one fixed key. On
 * each save, the analytics, diagnostics and content-personalisation flags are compared with the
 * stored ones, and the analytics service is restarted when any of them changed.
 */
using Quasarel.AppDonneur.Core.Entities;
using Quasarel.AppDonneur.Core.Interfaces;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.Services.Core;
using System.Threading.Tasks;

namespace Quasarel.AppDonneur.Core.Services
{
    public class SettingsService : ISettingsService
    {
        /// <summary>
        /// Cache key under which the consent settings are read and written.
        /// </summary>
        private const string PersonalDataKey = "PersonalDataKey";

        private readonly ICacheService _cacheService;
        private readonly IAnalyticsService _analyticsService;

        public SettingsService(ICacheService cacheService, IAnalyticsService analyticsService)
        {
            _cacheService = cacheService;
            _analyticsService = analyticsService;
        }

        /// <inheritdoc/>
        public async Task<PersonalDataSettings> GetPersonalDataSettings()
        {
            PersonalDataSettings settings = await _cacheService.GetSafeAsync<PersonalDataSettings>(PersonalDataKey, CacheMode.Device, false);
            return settings;
        }

        /// <inheritdoc/>
        public async Task SavePersonalDataSettings(PersonalDataSettings personalDataSettings)
        {
            // When nothing was stored before, every earlier flag counts as false, so a first save
            // with any flag set to true triggers a restart.
            var prevIsAnalyticsEnabled = false;
            var prevIsDiagnosticsEnabled = false;
            var prevIsContentPersonalisationEnabled = false;

            PersonalDataSettings prevSettings = await GetPersonalDataSettings();
            if (prevSettings != null)
            {
                prevIsAnalyticsEnabled = prevSettings.IsAnalyicsEnabled;
                prevIsDiagnosticsEnabled = prevSettings.IsDiagnosticsEnabled;
                prevIsContentPersonalisationEnabled = prevSettings.IsContentPersonalizationEnabled;
            }

            bool isPersonalDataRestartNeeded;
            if (personalDataSettings != null)
            {
                // The save time is stamped on the caller's object before it is stored.
                personalDataSettings.LastSaved = System.DateTime.Now;

                // For example, stored analytics true and new analytics false gives true, while
                // identical flags give false and no restart. A change to content personalisation
                // alone also triggers a restart, even though only the analytics and diagnostics
                // flags are passed to Restart.
                isPersonalDataRestartNeeded = prevIsAnalyticsEnabled != personalDataSettings.IsAnalyicsEnabled ||
                                            prevIsDiagnosticsEnabled != personalDataSettings.IsDiagnosticsEnabled ||
                                            prevIsContentPersonalisationEnabled != personalDataSettings.IsContentPersonalizationEnabled;
            }
            else
            {
                // Null settings always count as a change.
                isPersonalDataRestartNeeded = true;
            }

            // The settings, null included, are written over the previous entry and kept on the
            // device for 180 days.
            await _cacheService.AddOrUpdateAsync(PersonalDataKey, personalDataSettings, CacheMode.Device, System.TimeSpan.FromDays(180));

            if (isPersonalDataRestartNeeded)
            {
                // Redémarrage de l'analytics seulement quand un des paramètres des diagnostics ou de l'analyse a changé.
                _analyticsService.Restart(personalDataSettings.IsAnalyicsEnabled, personalDataSettings.IsDiagnosticsEnabled);
            }
        }
    }
}
