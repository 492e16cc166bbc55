/*
 * Turns AppCenter analytics and crash reporting on and off, and forwards events and errors to it.
 * Flags record which parts were started. Initialize acts only when AppCenter is not yet
 * initialized and at least one feature is requested. ShutDown clears the flags and disables
 * AppCenter, and Restart runs ShutDown then Initialize so that a new choice of features takes
 * effect. LogEvent and LogError drop their input when the matching flag is off.
 */
using System;
using System.Collections.Generic;
using static Quasarel.AppDonneur.Core.Configuration.Config;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Dorbetor.Prileno.Framework.Xamarin.Services;
using Exception = System.Exception;

namespace Quasarel.AppDonneur.Core.Services
{
    /// <see cref="https://docs.microsoft.com/fr-fr/appcenter/sdk/crashes/xamarin"/> 
    public class AppCenterAnalyticsService : IAnalyticsService
    {
        public bool IsInitialized { get; private set; }
        public bool IsAnanlyticsEnabled { get; private set; }
        public bool IsCrashTrackingEnabled { get; private set; }

        public void Initialize(bool enableAnalytics, bool enableCrashTracking)
        {
            // With both arguments false nothing starts and IsInitialized stays false, so a later
            // call can still start AppCenter.
            if (!IsInitialized && (enableAnalytics || enableCrashTracking))
            {
                // Only the requested modules are passed to AppCenter.Start; for example, crash
                // tracking alone registers just Crashes.
                if (enableAnalytics && enableCrashTracking)
                {
                    AppCenter.Start(GetAppCenterSecret(), typeof(Analytics), typeof(Crashes));
                }
                else if (enableCrashTracking)
                {
                    AppCenter.Start(GetAppCenterSecret(), typeof(Crashes));
                }
                else if (enableAnalytics)
                {
                    AppCenter.Start(GetAppCenterSecret(), typeof(Analytics));
                }

                // ShutDown disabled AppCenter; starting again enables it back.
                AppCenter.SetEnabledAsync(true);
                IsInitialized = true;
                IsAnanlyticsEnabled = enableAnalytics;
                IsCrashTrackingEnabled = enableCrashTracking;
            }
        }

        public void LogError(Exception exception, IDictionary<string, string> options)
        {
            // Errors are dropped silently while crash tracking is off, including before Initialize
            // has run.
            if (IsCrashTrackingEnabled)
                Crashes.TrackError(exception, options);
        }

        public void LogEvent(string eventName, IDictionary<string, string> options = null)
        {
            if (IsAnanlyticsEnabled)
                Analytics.TrackEvent(eventName, options);
        }

        public void LogNavigation(string screenName)
        {
            // A screen name becomes an event named "Navigation " plus the name, so it is sent only
            // when analytics is on.
            LogEvent("Navigation " + screenName);
        }

        public void Restart(bool enableAnalytics, bool enableCrashTracking)
        {
            // ShutDown must come first because it resets IsInitialized; without that reset,
            // Initialize would ignore the new settings.
            ShutDown();
            Initialize(enableAnalytics, enableCrashTracking);
        }

        string GetAppCenterSecret()
        {
            // Builds AppCenter's per-platform secret string in the form android=<id>;ios=<id> from
            // the configured app ids.
            return
                $"android={AppConfig.AppCenterAndroidAppId};" +
                $"ios={AppConfig.AppCenterIosAppId}";
        }

        public void ShutDown()
        {
            IsInitialized = false;
            IsAnanlyticsEnabled = false;
            IsCrashTrackingEnabled = false;

            AppCenter.SetEnabledAsync(false);
        }
    }
}
