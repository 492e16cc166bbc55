using Quasarel.AppDonneur.Core.Configuration;
using Xamarin.Essentials;

namespace Quasarel.AppDonneur.Core.Configuration
{
    /// <summary>
    /// Selects the environment settings once, when the type is first touched.
    /// </summary>
    public static class Config
    {
        static Config()
        {
            IConfig selectedConfig = null;

            // Only the production settings are ever chosen here, whatever the build.
            selectedConfig = new ConfigProd();

            AppConfig = selectedConfig;
        }

        /// <summary>
        /// Set once in the static constructor; the private setter keeps other code from replacing
        /// it.
        /// </summary>
        public static IConfig AppConfig { get; private set; }
    }
}
