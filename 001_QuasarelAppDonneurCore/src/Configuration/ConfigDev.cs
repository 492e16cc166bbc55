/*
 * Settings for the Dev environment. Every getter returns a fixed value each time it is read; only
 * ApiIgnLook4Url is composed, from IgnApiKey. Nothing is cached or read from the device, so
 * editing a value here changes it for every caller of the instance.
 */
using System;

namespace Quasarel.AppDonneur.Core.Configuration
{
    /// <summary>
    /// Implements IConfig as ConfigInt, ConfigPreProd and ConfigProd do; the four differ in values,
    /// not in shape.
    /// </summary>
    public class ConfigDev : IConfig
    {
        #region IConfig

        public Environement Environement
        {
            get { return Environement.Dev; }
        }
        /// <summary>
        /// Only the parenthesised suffix distinguishes this name from the other environments'
        /// names; ConfigProd's has none.
        /// </summary>
        public string ApplicationName
        {
            get { return "AppDonneur (Dev)"; }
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
            get { return "http://10.1.11.109/carto-api/v2/"; }
        }

        public string ApiCartoV3Url
        {
            get { return "https://oudonner-app.example/carto-api/v3/"; }
        }

        /// <summary>
        /// In this class ClassicUserAuthServerUrl, AuthAppServerUrl and UserAuthServerUrl all
        /// return one and the same address.
        /// </summary>
        public string ClassicUserAuthServerUrl
        {
            get { return "http://auth-dev.example/OIDC.Server"; }
        }

        public string AuthAppServerUrl
        {
            get { return "http://auth-dev.example/OIDC.Server"; }
        }

        public string UserAuthServerUrl
        {
            get { return "http://auth-dev.example/OIDC.Server"; }
        }

        public string OidcApiServer
        {
            get { return "https://re7.connect.donor-org.example/api/"; }
        }

        /// <summary>
        /// Marked Obsolete, matching the interface member, as is ClassicUserAuthClientSecret below.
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
        /// The Int, PreProd and Prod classes return null here, so Dev is the only one that gives
        /// the auth app a scope.
        /// </summary>
        public string AuthAppScope
        {
            get { return "AUTH_QUASAREL"; }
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
        /// Both return addresses start with DeeplinkConfig.DEEP_LINK_PROTOCOL and are the same in
        /// all four shown classes.
        /// </summary>
        public string ClassicUserAuthLoginReturnUrl
        {
            get { return "quasarel://loggedin"; }
        }

        public string ClassicUserAuthLogoutReturnUrl
        {
            get { return "quasarel://logout"; }
        }

        /// <summary>
        /// Holds two space-separated scopes; the other environments request only the first.
        /// </summary>
        public string ClassicUserAuthScope
        {
            get { return "AUTH_QUASAREL openid"; }
        }

        public string ApiWebDonneurV2Url
        {
            get { return "http://10.1.0.102/Quasarel.WebDonneur.Api/api/v2/"; }
        }

        public string ApiWebDonneurV3Url
        {
            get { return "http://10.1.0.102/Quasarel.WebDonneur.Api/api/v3/"; }
        }

        public string ApiWebDonneurV4Url
        {
            get { return "http://10.1.0.102/Quasarel.WebDonneur.Api/api/v3/"; }
        }

        public string ApiEzPlateform
        {
            get { return "http://cms-dev.example:8080"; }
        }

        public string ApiMonRDV
        {
            get { return "http://rdv-dev.example/rdv-api/v1/"; }
        }

        /// <summary>
        /// Ten minutes, that is 600 seconds, in all four environment classes.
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
        /// Read by ApiIgnLook4Url, so changing it also changes that address.
        /// </summary>
        public string IgnApiKey
        {
            get { return "essentiels"; }
        }


        /// <summary>
        /// Interpolated on every read: the key becomes the first path segment after the host, and
        /// the address ends with a slash.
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
            get { return "https://re7.mon-rdv-dondesang.donor-org.example/"; }
        }

        public string OuDonnerWebsite
        {
            get { return "https://re7.dondesang.donor-org.example/"; }
        }
        public string ContreIndicationsUrl
        {
            get { return "https://donor-link.example/cim"; }
        }

        public string MustUpgradeUrl
        {
            get { return "https://mustupgrade.example/api/status/AppMobile-Int/"; }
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

        /// <summary>
        /// Same address in all four classes.
        /// </summary>
        public string ApiPodcastServerUrl
        {
            get { return "https://api.ausha.co/v1/"; }
        }

        #endregion
    }
}
