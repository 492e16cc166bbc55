/*
 * Supplies log instances that forward errors to the shared analytics service, creating one
 * AppCenterLogService per request, named after a type or a string. Mapped and nested logging
 * contexts come from delegates that are built lazily on first use. By default both delegates
 * return one shared disposable that does nothing, and subclasses can override the factory methods
 * to supply real contexts.
 */
using System;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Dorbetor.Prileno.Framework.Xamarin.Services;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;


namespace Quasarel.AppDonneur.Core.Services
{
    public class AppCenterLogServiceProvider : ILogProvider
    {
        private readonly Lazy<OpenMdc> _lazyOpenMdcMethod;
        private readonly Lazy<OpenNdc> _lazyOpenNdcMethod;
        private readonly IAnalyticsService _analyticsService;

        public AppCenterLogServiceProvider(IAnalyticsService analyticsService)
        {
            // The delegates are built lazily, so overridden virtual factories run on the first
            // context request rather than during construction.
            _lazyOpenNdcMethod = new Lazy<OpenNdc>(GetOpenNdcMethod);
            _lazyOpenMdcMethod = new Lazy<OpenMdc>(GetOpenMdcMethod);
            _analyticsService = analyticsService;
        }

        public ILog GetLogFor<T>()
        {
            // The type's full name, namespace plus class name, becomes the log context.
            return GetLogFor(typeof(T).FullName);
        }

        public ILog GetLogFor(string name)
        {
            // A new instance is created on every call, and all of them share the same analytics
            // service.
            return new AppCenterLogService(_analyticsService, name);
        }

        protected virtual OpenNdc GetOpenNdcMethod()
        {
            return _ => NoopDisposableInstance;
        }

        protected virtual OpenMdc GetOpenMdcMethod()
        {
            return (_, __) => NoopDisposableInstance;
        }

        public IDisposable OpenMappedContext(string key, string value)
        {
            return _lazyOpenMdcMethod.Value(key, value);
        }

        public IDisposable OpenNestedContext(string message)
        {
            return _lazyOpenNdcMethod.Value(message);
        }

        /// <summary>
        /// The explicit interface members forward to the public ones, so both call paths behave
        /// alike.
        /// </summary>
        ILog ILogProvider.GetLogFor<T>()
        {
            return GetLogFor(typeof(T).FullName);
        }

        ILog ILogProvider.GetLogFor(string name)
        {
            return GetLogFor(name);
        }

        #region  classes

        private class DisposableAction : IDisposable
        {
            private readonly Action _onDispose;

            public DisposableAction(Action onDispose = null)
            {
                _onDispose = onDispose;
            }

            public void Dispose()
            {
                // With no action, as in the shared no-op instance, Dispose does nothing, so
                // callers may dispose it any number of times.
                _onDispose?.Invoke();
            }
        }

        protected delegate IDisposable OpenMdc(string key, string value);

        protected delegate IDisposable OpenNdc(string message);

        private static readonly IDisposable NoopDisposableInstance = new DisposableAction();

        #endregion  classes 

    }
}
