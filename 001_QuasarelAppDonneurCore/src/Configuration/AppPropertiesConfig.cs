/*
 * String key constants, each equal to its own constant name.
 */
namespace Quasarel.AppDonneur.Core.Configuration
{
    public static class AppPropertiesConfig
    {
        public const string LOGIN_HINT_KEY = "LOGIN_HINT_KEY";
        public const string LOCAL_NOTIFICATIONS_RDV_KEY = "LOCAL_NOTIFICATIONS_RDV_KEY";
    }
}
