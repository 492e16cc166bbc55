/*
 * Asks the upgrade endpoint for the current platform whether this app version is still allowed. It
 * compares the server's minimum version with the installed version and keeps the answer in memory
 * until a forced refresh.
 */
using static Quasarel.AppDonneur.Core.Configuration.Config;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.Services.Core;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.Services
{
    public class MustUpgradeService : WebClientServiceBase, IMustUpgradeService
    {
        #region Variables

        Uri _baseUri;
        const string _mustUpgradeIOSActionName = "iOS";
        const string _mustUpgradeAndroidActionName = "Android";

        private readonly IAppInfoService _appInfoService;
        private MustUpgradeInfos _currentInfos;

        #endregion

        public MustUpgradeService(
            IAuthentificationService authentificationService,
            IAppInfoService appInfoService) : base(authentificationService)
        {
            _baseUri = new Uri(AppConfig.MustUpgradeUrl);
            _appInfoService = appInfoService;
        }

        /// <summary>
        /// Returns the stored answer unless force is true or nothing has been stored yet. The path
        /// is the platform name, Android or iOS. On any other platform it is empty and the base URL
        /// itself is requested.
        /// </summary>
        public async Task<MustUpgradeInfos> GetMustUpgrade(bool force = false)
        {
            if (_currentInfos == null || force)
            {
                string mustUpgradeActionName = string.Empty;
                if (Device.RuntimePlatform == _mustUpgradeAndroidActionName)
                {
                    mustUpgradeActionName = _mustUpgradeAndroidActionName;
                }
                else if (Device.RuntimePlatform == _mustUpgradeIOSActionName)
                {
                    mustUpgradeActionName = _mustUpgradeIOSActionName;
                }
                var actionURI = new Uri(_baseUri, $"{mustUpgradeActionName}");

                var infos = await Get<MustUpgradeInfos>(actionURI.ToString(), false);

                // MustUpgrade is computed only when a minimum version is given. For example, a
                // minimum of 2.1 against an installed 2.0.5 compares minor parts 1 and 0, giving
                // true. Both strings must parse as System.Version, or the constructor throws.
                if (!string.IsNullOrEmpty(infos?.MinVersion))
                {
                    var minVersion = new Version(infos?.MinVersion);
                    string currentVersionString = _appInfoService.GetAppVersion();
                    Version currentVersion = new Version(currentVersionString);
                    infos.MustUpgrade = minVersion > currentVersion;
                }


                // A null response is stored as null, so the next call fetches again.
                _currentInfos = infos;
            }
            return _currentInfos;
        }
    }
}
