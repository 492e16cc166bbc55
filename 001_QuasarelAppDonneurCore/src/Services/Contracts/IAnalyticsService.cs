/*
 * Declares analytics and crash reporting calls: Initialize and Restart take the same two switches.
 * Events, screen names and exceptions are logged, with optional string properties.
 */
using System;
using System.Collections.Generic;

namespace Quasarel.AppDonneur.Core.Services.Contracts
{
    public interface IAnalyticsService
    {
        void Initialize(bool enableAnalytics, bool enableCrashTracking);

        void Restart(bool enableAnalytics, bool enableCrashTracking);

        void LogEvent(string eventName, IDictionary<string, string> options = null);

        void LogNavigation(string screenName);

        void LogError(Exception exception, IDictionary<string, string> options);
    }
}
