/*
 * Gives ILog shorter call forms: Log lets the message function and exception be left out, and
 * Error and LogError both log an exception at error level with no message function.
 */
using System;
using Dorbetor.Prileno.Framework.Xamarin.Models;

namespace Dorbetor.Prileno.Framework.Xamarin.Services.Contracts
{
    /// <summary>
    /// Shorter forms of ILog.Log.
    /// </summary>
    public static class LogExtensions
    {
        public static bool Log(this ILog log, LogLevel logLevel, Func<string> messageFunc = null, Exception ex = null)
        {
            return log.Log(logLevel, messageFunc, ex);
        }

        public static void Error(this ILog log, Exception exception)
        {
            log.Log(LogLevel.Error, null, exception);
        }

        public static void LogError(this ILog log, Exception exception)
        {
            log.Log(LogLevel.Error, null, exception);
        }
    }
}
