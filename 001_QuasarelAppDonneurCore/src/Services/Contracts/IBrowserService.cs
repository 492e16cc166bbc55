/*
 * Opens a URL in a browser and closes it again.
 */
namespace Quasarel.AppDonneur.Core.Services.Contracts
{
    public interface IBrowserService
    {
        void Open(string url);

        void Close();
    }
}
