/*
 * Contract for per-environment settings: ConfigDev, ConfigInt, ConfigPreProd and ConfigProd
 * implement it, and Config.AppConfig holds the one instance chosen once.
 */
using System;

namespace Quasarel.AppDonneur.Core.Configuration
{
    public interface IConfig
    {
        /// <summary>
        /// Each implementation returns its own Environement member.
        /// </summary>
        Environement Environement { get; }
        string ApplicationName { get; }
        string AppCenterAndroidAppId { get; }
        string AppCenterIosAppId { get; }
        string ApiCartoV2Url { get; }
        string ApiCartoV3Url { get; }

        string ClassicUserAuthServerUrl { get; }

        string AuthAppServerUrl { get; }

        string UserAuthServerUrl  { get; }

        string OidcApiServer { get; }

        /// <summary>
        /// Obsolete marks this member, the client secret and ClassicUserAuthScope; ConfigDev and
        /// ConfigProd repeat it on the id and secret only.
        /// </summary>
        [Obsolete]
        string ClassicUserAuthClientId { get; }
        [Obsolete]
        string ClassicUserAuthClientSecret { get; }

        string AuthAppClientId { get; }
        string AuthAppClientSecret { get; }
        /// <summary>
        /// Null in ConfigInt, ConfigPreProd and ConfigProd, so readers must allow for no value.
        /// </summary>
        string AuthAppScope { get; }
        string ClassicUserAuthLoginReturnUrl { get; }
        string ClassicUserAuthLogoutReturnUrl { get; }
        [Obsolete]
        string ClassicUserAuthScope { get; }

        string ApiWebDonneurV2Url { get; }
        string ApiWebDonneurV3Url { get; }
        string ApiWebDonneurV4Url { get; }
        string ApiEzPlateform { get; }
        string ApiMonRDV { get; }

        /// <summary>
        /// Ten minutes in each shown implementation.
        /// </summary>
        TimeSpan MaxAuthenticatedInBackgroundTimeSpan { get; }

        string IgnUserName { get; }

        string IgnPassword { get; }

        string IgnApiKey { get; }

        /// <summary>
        /// Each shown implementation derives this from IgnApiKey.
        /// </summary>
        string ApiIgnLook4Url { get; }
        string YourOwnUrlShortenerSecret { get; }
        string YourOwnUrlShortenerUrl { get; }
        string MonRdvWebsite { get; }
        string OuDonnerWebsite { get; }

        string ContreIndicationsUrl { get; }

        string MustUpgradeUrl { get; }

        string UserAuthScope { get; }

        string UserAuthClientId { get; }

        string UserAuthClientSecret { get; }

        /// <summary>
        /// True in every shown implementation.
        /// </summary>
        bool IsClassicUserAuth { get; }

        string ApiPodcastServerUrl { get;}
    }


}
