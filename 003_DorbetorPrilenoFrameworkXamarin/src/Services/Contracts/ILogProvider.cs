namespace Dorbetor.Prileno.Framework.Xamarin.Services.Contracts
{
    /// <summary>
    /// Factory of named loggers.
    /// </summary>
    public interface ILogProvider
    {
        ILog GetLogFor(string name);

        ILog GetLogFor<T>();
    }
}
