/*
 * Chooses one IConfig once and exposes it as AppConfig for the rest of the app.
 */
using System;
using Quasarel.AppDonneur.Core.Configuration;
using Xamarin.Essentials;

namespace Quasarel.AppDonneur.Core.Configuration
{
    public static class Config
    {
        /// <summary>
        /// Runs once, before AppConfig is first read; an unset variable and an empty one both pick
        /// ConfigProd.
        /// </summary>
        static Config()
        {
            IConfig selectedConfig = null;

            // The local stand-in servers when QUASAREL_SERVER holds their base address, else production.
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("QUASAREL_SERVER")))
            {
                selectedConfig = new ConfigProd();
            }
            else
            {
                selectedConfig = new ConfigLocal();
            }

            AppConfig = selectedConfig;
        }

        /// <summary>
        /// Private setter, assigned only in the static constructor.
        /// </summary>
        public static IConfig AppConfig { get; private set; }
    }
}
