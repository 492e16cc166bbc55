/*
 * Every IConfig member returns a constant from a plain getter, apart from ApiIgnLook4Url, which is
 * interpolated from IgnApiKey on each read. Config builds this instance once in its static
 * constructor, so the values stay fixed for the whole run and are shared by all callers of
 * Config.AppConfig.
 */
using System;

namespace Quasarel.AppDonneur.Core.Configuration
{
    /// <summary>
    /// Production settings, the set Config selects unless QUASAREL_SERVER is set.
    /// </summary>
    public class ConfigProd : IConfig
    {
        public Environement Environement
        {
            // Environement.Prod, value 3, the highest in the enum.
            get { return Environement.Prod; }
        }
        /// <summary>
        /// A plain name, without the parenthesised environment suffix the other classes use.
        /// </summary>
        public string ApplicationName
        {
            get { return "AppDonneur"; }
        }

        public string AppCenterAndroidAppId
        {
            get { return "YOUR_APPCENTER_ANDROID_APP_ID"; }
        }

        public string AppCenterIosAppId
        {
            get { return "YOUR_APPCENTER_IOS_APP_ID"; }
        }

        public string ApiCartoV2Url
        {
            get { return "https://api.donor-org.example/carto-api/v2/"; }
        }

        public string ApiCartoV3Url
        {
            get { return "https://oudonner.api.donor-org.example/carto-api/v3/"; }
        }

        /// <summary>
        /// Same address as AuthAppServerUrl; OidcApiServer adds an api path to it.
        /// </summary>
        public string ClassicUserAuthServerUrl
        {
            get { return "https://connect.donor-org.example/"; }
        }

        /// <summary>
        /// Obsolete here and on the interface, as is the client secret below.
        /// </summary>
        [Obsolete]
        public string ClassicUserAuthClientId
        {
            get { return "YOUR_CLASSIC_USER_AUTH_CLIENT_ID"; }
        }

        [Obsolete]
        public string ClassicUserAuthClientSecret
            {
            get { return "YOUR_CLASSIC_USER_AUTH_CLIENT_SECRET"; }
        }

        /// <summary>
        /// Holds a single scope; only ConfigDev adds openid.
        /// </summary>
        public string ClassicUserAuthScope
        {
            get { return "AUTH_QUASAREL"; }
        }

        /// <summary>
        /// Begins with DeeplinkConfig.DEEP_LINK_PROTOCOL, like the logout address below.
        /// </summary>
        public string ClassicUserAuthLoginReturnUrl
        {
            get { return "quasarel://loggedin"; }
        }

        public string ClassicUserAuthLogoutReturnUrl
        {
            get { return "quasarel://logout"; }
        }

        public string AuthAppServerUrl
        {
            get { return "https://connect.donor-org.example/"; }
        }

        public string AuthAppClientId
        {
            get { return "YOUR_AUTH_APP_CLIENT_ID"; }
        }

        public string AuthAppClientSecret
        {
            get { return "YOUR_AUTH_APP_CLIENT_SECRET"; }
        }

        /// <summary>
        /// Null, so callers reading AuthAppScope must handle a missing value, since only ConfigDev
        /// returns one.
        /// </summary>
        public string AuthAppScope
        {
            get { return null; }
        }

        /// <summary>
        /// V2 and V3 differ only in the version segment of the same host and path.
        /// </summary>
        public string ApiWebDonneurV2Url
        {
            get { return "https://donneurs.donor-org.example/Quasarel.WebDonneur.Api/api/v2/"; }
        }

        public string ApiWebDonneurV3Url
        {
            get { return "https://donneurs.donor-org.example/Quasarel.WebDonneur.Api/api/v3/"; }
        }

        /// <summary>
        /// A separate API host whose path has no version segment, unlike V2 and V3 above.
        /// </summary>
        public string ApiWebDonneurV4Url
        {
            get { return "https://donneurs.api.donor-org.example/api/"; }
        }

        public string ApiEzPlateform
        {
            get { return "https://cms.donor-org.example/"; }
        }

        public string ApiMonRDV
        {
            get { return "https://api.donor-org.example/rdv-api/v1/"; }
        }

        /// <summary>
        /// Ten minutes (600 s), identical in all environment classes.
        /// </summary>
        public TimeSpan MaxAuthenticatedInBackgroundTimeSpan
        {
            get { return TimeSpan.FromMinutes(10); }
        }

        public string IgnUserName
        {
            get { return "map-service-user"; }
        }

        public string IgnPassword
        {
            get { return "YOUR_IGN_PASSWORD"; }
        }

        /// <summary>
        /// Consumed by ApiIgnLook4Url, so changing it moves that address too.
        /// </summary>
        public string IgnApiKey
        {
            get { return "essentiels"; }
        }

        /// <summary>
        /// Interpolated on each read, with the key as the first path segment and a closing slash.
        /// </summary>
        public string ApiIgnLook4Url
        {
            get { return $"https://wxs.ign.fr/{IgnApiKey}/"; }
        }

        public string YourOwnUrlShortenerSecret
        {
            get { return "YOUR_URL_SHORTENER_SECRET"; }
        }

        public string YourOwnUrlShortenerUrl
        {
            get { return "https://donor-link.example/api.php"; }
        }

        public string MonRdvWebsite
        {
            get { return "https://mon-rdv-dondesang.donor-org.example/"; }
        }

        public string OuDonnerWebsite
        {
            get { return "https://dondesang.donor-org.example/"; }
        }

        public string ContreIndicationsUrl
        {
            get { return "https://donor-link.example/cim"; }
        }

        /// <summary>
        /// Ends in a different last segment from the Dev, Int and PreProd values.
        /// </summary>
        public string MustUpgradeUrl
        {
            get { return "https://mustupgrade.example/api/status/AppMobile/"; }
        }

        /// <summary>
        /// ConfigPreProd uses the same address as-is.
        /// </summary>
        public string UserAuthServerUrl
        {
            get { return "https://auth.donor-org.example/OIDC.Server"; }
        }

        public string OidcApiServer
        {
            get { return "https://connect.donor-org.example/api/"; }
        }

        public string UserAuthScope
        {
            get { return "AUTH_QUASAREL"; }
        }

        public string UserAuthClientId
        {
            get { return "YOUR_USER_AUTH_CLIENT_ID"; }
        }

        public string UserAuthClientSecret
        {
            get { return "YOUR_USER_AUTH_CLIENT_SECRET"; }
        }

        /// <summary>
        /// True in every shown environment class.
        /// </summary>
        public bool IsClassicUserAuth
        {
            get { return true; }
        }

        /// <summary>
        /// Same address as in the other three classes.
        /// </summary>
        public string ApiPodcastServerUrl
        {
            get { return "https://api.ausha.co/v1/"; }
        }
    }
}
