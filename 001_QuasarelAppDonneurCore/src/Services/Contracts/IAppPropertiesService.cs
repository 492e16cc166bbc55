/*
 * Gets and sets keyed app properties; SetValue's save flag defaults to true, and Save is a
 * separate call.
 */
namespace Quasarel.AppDonneur.Core.Services.Contracts
{
    public interface IAppPropertiesService
    {
        T GetValue<T>(string Key);

        void SetValue(string key, object value, bool save = true);

        void Save();
    }
}
