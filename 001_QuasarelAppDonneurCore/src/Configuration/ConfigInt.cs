/*
 * Settings for the Int environment. Each getter returns a fixed value on every read, and
 * ApiIgnLook4Url is the only one built from another property. Compared with ConfigDev, the auth
 * app has no scope and the classic login asks for a single scope.
 */
using System;

namespace Quasarel.AppDonneur.Core.Configuration
{
    public class ConfigInt : IConfig
    {
        #region IConfig     

        /// <summary>
        /// Identifies this set as Environement.Int, value 1.
        /// </summary>
        public Environement Environement
        {
            get { return Environement.Int; }
        }
        public string ApplicationName
        {
            get { return "AppDonneur (Int)"; }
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
            get { return "https://re7.api.donor-org.example/carto-api/v2/"; }
        }

        public string ApiCartoV3Url
        {
            get { return "https://re7.oudonner.api.donor-org.example/carto-api/v3/"; }
        }

        /// <summary>
        /// ClassicUserAuthServerUrl and AuthAppServerUrl return the same address here;
        /// UserAuthServerUrl further down points elsewhere.
        /// </summary>
        public string ClassicUserAuthServerUrl
        {
            get { return "https://re7.connect.donor-org.example/"; }
        }

        /// <summary>
        /// Unlike ConfigDev and ConfigProd, this class does not repeat the Obsolete attribute on
        /// the classic client id and secret.
        /// </summary>
        public string ClassicUserAuthClientId
        {
            get { return "YOUR_CLASSIC_USER_AUTH_CLIENT_ID"; }
        }

        /// <summary>
        /// Holds one scope, where ConfigDev also requests openid.
        /// </summary>
        public string ClassicUserAuthScope
        {
            get { return "AUTH_QUASAREL"; }
        }

        public string ClassicUserAuthClientSecret
        {
            get { return "YOUR_CLASSIC_USER_AUTH_CLIENT_SECRET"; }
        }

        /// <summary>
        /// Both return addresses begin with DeeplinkConfig.DEEP_LINK_PROTOCOL and are identical
        /// across the four environment classes.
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
            get { return "https://re7.connect.donor-org.example/"; }
        }

        /// <summary>
        /// Null, as in PreProd and Prod, so code reading AuthAppScope has to accept a missing
        /// scope.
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

        public string ApiWebDonneurV2Url
        {
            get { return "https://re7.donneurs.donor-org.example/Quasarel.WebDonneur.Api/api/v2/"; }
        }

        public string ApiWebDonneurV3Url
        {
            get { return "https://re7.donneurs.donor-org.example/Quasarel.WebDonneur.Api/api/v3/"; }
        }

        /// <summary>
        /// Unlike V2 and V3, the V4 base is a separate API host with no version segment in its
        /// path.
        /// </summary>
        public string ApiWebDonneurV4Url
        {
            get { return "https://re7.donneurs.api.donor-org.example/api/"; }
        }

        public string ApiEzPlateform
        {
            get { return "https://re7.cms.donor-org.example/"; }
        }

        public string ApiMonRDV
        {
            get { return "https://re7.api.donor-org.example/rdv-api/v1/"; }
        }

        /// <summary>
        /// Ten minutes, the same span as in each environment class.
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
        /// ApiIgnLook4Url embeds this key in its path.
        /// </summary>
        public string IgnApiKey
        {
            get { return "essentiels"; }
        }

        /// <summary>
        /// Rebuilt from IgnApiKey on each read and ends with a slash.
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

        /// <summary>
        /// Shares its last path segment with Dev and PreProd; ConfigProd uses a different one.
        /// </summary>
        public string MustUpgradeUrl
        {
            get { return "https://mustupgrade.example/api/status/AppMobile-Int/"; }
        }

        public string UserAuthServerUrl
        {
            get { return "https://re7.auth.donor-org.example/OIDC.Server/"; }
        }

        /// <summary>
        /// Shares its host with the classic auth server and adds an api path.
        /// </summary>
        public string OidcApiServer
        {
            get { return "https://re7.connect.donor-org.example/api/"; }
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
        /// Classic authentication is selected in every environment class shown.
        /// </summary>
        public bool IsClassicUserAuth
        {
            get { return true; }
        }

        /// <summary>
        /// Same podcast API base in all four classes.
        /// </summary>
        public string ApiPodcastServerUrl
        {
            get { return "https://api.ausha.co/v1/"; }
        }
        #endregion
    }
}
