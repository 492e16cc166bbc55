namespace Dorbetor.Prileno.Framework.Xamarin.Models
{
    /// <summary>
    /// Severity of a log entry; Information is another name for Info.
    /// </summary>
    public enum LogLevel
    {
        Info,
        Information = Info,
        Error,
        Critical
    }
}
