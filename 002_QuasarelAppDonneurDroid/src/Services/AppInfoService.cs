/*
 * Reads the running app's version name and package identifier through the application context, so
 * it needs no activity or setup.
 */
using Android.App;
using Android.Content.PM;
using Quasarel.AppDonneur.Core.Services.Contracts;

namespace Quasarel.AppDonneur.Droid.Services
{
    public class AppInfoService: IAppInfoService
    {
        public string GetAppVersion()
        {
            PackageManager manager = Application.Context.PackageManager;
            string packageName = Application.Context.PackageName;
            // Looks up the app's own package info; the using disposes the Java wrapper once
            // VersionName has been read.
            using var info = manager.GetPackageInfo(packageName, PackageInfoFlags.MetaData);
            return info.VersionName;
        }

        public string GetPackageId()
        {
            return Application.Context.PackageName;
        }
    }
}
