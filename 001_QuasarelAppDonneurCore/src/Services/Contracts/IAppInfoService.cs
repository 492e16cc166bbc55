/*
 * Reports the app version and package id as strings.
 */
namespace Quasarel.AppDonneur.Core.Services.Contracts
{
    public interface IAppInfoService
    {
        string GetAppVersion();

        string GetPackageId();
    }
}
