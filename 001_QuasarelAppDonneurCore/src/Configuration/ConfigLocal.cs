/*
 * Supplies the app's configuration for local runs: fixed identifiers, scopes and return URIs, plus
 * service URLs that each append a path to one base address read from the QUASAREL_SERVER
 * environment variable. The base address is fixed when the object is created, while every getter
 * rebuilds its value on each read. Consumers read these values through IConfig, so the set of
 * members follows that interface.
 */
using System;

namespace Quasarel.AppDonneur.Core.Configuration
{
    /// <summary>
    /// Settings for runs against the local stand-in servers (stubs/Server); every address sits
    /// under the base address held by the QUASAREL_SERVER environment variable.
    /// </summary>
    public class ConfigLocal : IConfig
    {
        /// <summary>
        /// Read once per instance at construction. Trimming all trailing slashes and then adding
        /// exactly one means a value with no trailing slash and a value ending in two slashes both
        /// end in a single slash, so the paths below join without doubled or missing separators.
        /// The variable must be set before the class is created, since a null value makes the
        /// TrimEnd call throw.
        /// </summary>
        private readonly string _baseUrl = Environment.GetEnvironmentVariable("QUASAREL_SERVER").TrimEnd('/') + "/";

        public Environement Environement
        {
            // Local runs report the Dev environment, so code that branches on Environement treats
            // them as development.
            get { return Environement.Dev; }
        }
        public string ApplicationName
        {
            get { return "AppDonneur (Local)"; }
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
            // With a base of "X/" this gives "X/carto-api/v2/"; like the other versioned API URLs
            // here, it ends in a slash.
            get { return _baseUrl + "carto-api/v2/"; }
        }

        public string ApiCartoV3Url
        {
            get { return _baseUrl + "carto-api/v3/"; }
        }

        /// <summary>
        /// The classic and app sign-in servers are the base address itself, as one host serves
        /// them in production.
        /// </summary>
        public string ClassicUserAuthServerUrl
        {
            get { return _baseUrl; }
        }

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

        public string ClassicUserAuthScope
        {
            get { return "AUTH_QUASAREL"; }
        }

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
            get { return _baseUrl; }
        }

        public string AuthAppClientId
        {
            get { return "YOUR_AUTH_APP_CLIENT_ID"; }
        }

        public string AuthAppClientSecret
        {
            get { return "YOUR_AUTH_APP_CLIENT_SECRET"; }
        }

        public string AuthAppScope
        {
            // Null rather than an empty scope, so any caller that adds the scope to a request has
            // to handle null.
            get { return null; }
        }

        public string ApiWebDonneurV2Url
        {
            get { return _baseUrl + "webdonneur/api/v2/"; }
        }

        public string ApiWebDonneurV3Url
        {
            get { return _baseUrl + "webdonneur/api/v3/"; }
        }

        public string ApiWebDonneurV4Url
        {
            // Version 4 sits under a different path prefix ("donneurs/api/") from versions 2 and 3
            // ("webdonneur/api/v2/" and "v3/").
            get { return _baseUrl + "donneurs/api/"; }
        }

        public string ApiEzPlateform
        {
            get { return _baseUrl + "cms/"; }
        }

        public string ApiMonRDV
        {
            get { return _baseUrl + "rdv-api/v1/"; }
        }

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

        public string IgnApiKey
        {
            get { return "essentiels"; }
        }

        public string ApiIgnLook4Url
        {
            // Built from IgnApiKey, so with the key "essentiels" it yields the base followed by
            // "ign/essentiels/"; changing the key changes this URL too.
            get { return $"{_baseUrl}ign/{IgnApiKey}/"; }
        }

        public string YourOwnUrlShortenerSecret
        {
            get { return "YOUR_URL_SHORTENER_SECRET"; }
        }

        public string YourOwnUrlShortenerUrl
        {
            get { return _baseUrl + "yourls/api.php"; }
        }

        public string MonRdvWebsite
        {
            get { return _baseUrl + "mon-rdv/"; }
        }

        public string OuDonnerWebsite
        {
            get { return _baseUrl + "ou-donner/"; }
        }

        public string ContreIndicationsUrl
        {
            // Unlike most URLs here it has no trailing slash.
            get { return _baseUrl + "cim"; }
        }

        public string MustUpgradeUrl
        {
            get { return _baseUrl + "mustupgrade/api/status/AppMobile/"; }
        }

        /// <summary>
        /// No trailing slash, as in production.
        /// </summary>
        public string UserAuthServerUrl
        {
            get { return _baseUrl + "OIDC.Server"; }
        }

        public string OidcApiServer
        {
            get { return _baseUrl + "api/"; }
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

        public bool IsClassicUserAuth
        {
            // Constant true for this configuration, even though the UserAuth* members are filled
            // in as well.
            get { return true; }
        }

        public string ApiPodcastServerUrl
        {
            get { return _baseUrl + "podcasts/v1/"; }
        }
    }
}
