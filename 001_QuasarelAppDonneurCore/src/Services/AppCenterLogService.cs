using System;
using System.Collections.Generic;
using Quasarel.AppDonneur.Core.Configuration;
using static Quasarel.AppDonneur.Core.Configuration.Config;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Dorbetor.Prileno.Framework.Xamarin.Models;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using Exception = System.Exception;

namespace Quasarel.AppDonneur.Core.Services
{
    /// <summary>
    /// Sends only exceptions to the analytics service; message text and log levels are ignored.
    /// </summary>
    public class AppCenterLogService : ILog
    {
        private readonly string _context;
        private readonly IAnalyticsService _analyticsService;

        /// <summary>
        /// The context is stored but not used by the methods shown here.
        /// </summary>
        public AppCenterLogService(IAnalyticsService analyticsService, string context = null)
        {
            _context = context;
            _analyticsService = analyticsService;
        }

        public bool IsLogLevelEnabled(LogLevel logLevel)
        {
            //On retourne true uniquement hors de l'environnement de production
            return AppConfig.Environement != Environement.Prod;
        }

        /// <summary>
        /// messageFunc and formatParameters are never evaluated, so only the exception is
        /// forwarded.
        /// </summary>
        public bool Log(LogLevel logLevel, Func<string> messageFunc, Exception exception = null,
            params object[] formatParameters)
        {
            //En cas d'erreur, on log l'exception
            if (exception != null)
                LogError(exception);

            //On retourne toujours true puisqu'on log notre logs dans le service analytics disponible
            return true;
        }

        /// <summary>
        /// Wrapper for LogError from IAnalyticsService that passes a copy of the properties
        /// </summary>
        private void LogError(Exception exception, IDictionary<string, string> properties = null)
        {
            //On créé une copie des properties avant de les transmettre
            if (properties is null)
                properties = new Dictionary<string, string>();
            else
                properties = new Dictionary<string, string>(properties);

            // Whether the error is actually sent depends on crash tracking being enabled in the
            // analytics service.
            _analyticsService.LogError(exception, properties);
        }
    }
}
