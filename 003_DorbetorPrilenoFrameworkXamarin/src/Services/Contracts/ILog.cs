using System;
using Dorbetor.Prileno.Framework.Xamarin.Models;

namespace Dorbetor.Prileno.Framework.Xamarin.Services.Contracts
{
    /// <summary>
    /// Logger of one context; the message is a function so it is built only when needed.
    /// </summary>
    public interface ILog
    {
        bool Log(LogLevel logLevel, Func<string> messageFunc = null, Exception exception = null, params object[] formatParameters);
    }
}
