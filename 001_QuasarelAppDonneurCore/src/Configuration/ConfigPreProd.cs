/*
 * Settings for the PreProd environment, returned as fixed values by plain getters, with
 * ApiIgnLook4Url composed from IgnApiKey. Every getter returns a constant, so reading a property
 * twice gives the same string and nothing depends on device state. Several endpoints match
 * ConfigProd, while the classic auth server, OIDC API, V4 API, donation-site and upgrade-check
 * addresses differ.
 */
using System;

namespace Quasarel.AppDonneur.Core.Configuration
{
    public class ConfigPreProd : IConfig
    {
        public Environement Environement
        {
            // Environement.PreProd, value 2.
            get { return Environement.PreProd; }
        }
        public string ApplicationName
        {
            // Carries the environment name in parentheses, as Dev and Int do.
            get { return "AppDonneur (PreProd)"; }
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
        /// Uses a different host from AuthAppServerUrl below, whereas in ConfigInt and ConfigProd
        /// the two match.
        /// </summary>
        public string ClassicUserAuthServerUrl
        {
            get { return "https://auth-preprod.example/"; }
        }

        /// <summary>
        /// No Obsolete attribute here, as in ConfigInt.
        /// </summary>
        public string ClassicUserAuthClientId
        {
            get { return "YOUR_CLASSIC_USER_AUTH_CLIENT_ID"; }
        }

        public string ClassicUserAuthScope
        {
            get { return "AUTH_QUASAREL"; }
        }

        public string ClassicUserAuthClientSecret
        {
            get { return "YOUR_CLASSIC_USER_AUTH_CLIENT_SECRET"; }
        }

        /// <summary>
        /// Both return addresses start with DeeplinkConfig.DEEP_LINK_PROTOCOL.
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

        /// <summary>
        /// Null, as in ConfigInt and ConfigProd; only ConfigDev supplies a value.
        /// </summary>
        public string AuthAppScope
        {
            get { return null; }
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
        /// V2 and V3 share host and path and differ only in the version segment.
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
        /// V4 uses its own host with an api path and no version segment, unlike V2 and V3.
        /// </summary>
        public string ApiWebDonneurV4Url
        {
            get { return "https://api-preprod.example/api/"; }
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
        /// Ten minutes, matching every environment class.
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
        /// The key that ApiIgnLook4Url places in its path.
        /// </summary>
        public string IgnApiKey
        {
            get { return "essentiels"; }
        }

        /// <summary>
        /// Built from IgnApiKey on each read.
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

        /// <summary>
        /// Differs from ConfigProd's OuDonnerWebsite, while MonRdvWebsite above matches it.
        /// </summary>
        public string OuDonnerWebsite
        {
            get { return "https://innovadon.dondesang.donor-org.example"; }
        }

        public string ContreIndicationsUrl
        {
            get { return "https://donor-link.example/cim"; }
        }

        /// <summary>
        /// Same value as in ConfigDev and ConfigInt, not ConfigProd's.
        /// </summary>
        public string MustUpgradeUrl
        {
            get { return "https://mustupgrade.example/api/status/AppMobile-Int/"; }
        }

        /// <summary>
        /// Same address as in ConfigProd.
        /// </summary>
        public string UserAuthServerUrl
        {
            get { return "https://auth.donor-org.example/OIDC.Server"; }
        }

        /// <summary>
        /// Shares its host with ClassicUserAuthServerUrl and adds an api path.
        /// </summary>
        public string OidcApiServer
        {
            get { return "https://auth-preprod.example/api/"; }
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
        /// True in all four environment classes.
        /// </summary>
        public bool IsClassicUserAuth
        {
            get { return true; }
        }

        public string ApiPodcastServerUrl
        {
            get { return "https://api.ausha.co/v1/"; }
        }
    }
}
