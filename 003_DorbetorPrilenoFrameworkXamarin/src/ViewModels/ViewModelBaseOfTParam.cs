/*
 * Adds to the view model base a typed parameter that accepts a value only while it is still null
 * or default.
 */
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;

namespace Dorbetor.Prileno.Framework.Xamarin.ViewModels
{
    public abstract class ViewModelBase<TParam> : ViewModelBase
    {
        private TParam _param;

        protected ViewModelBase(ILogProvider logProvider, INavigationService navigationService) : base(logProvider, navigationService)
        {
        }

        public TParam Parameter
        {
            get => _param;
            set
            {
                // Once a non-default value is stored, later sets are silently ignored: an int
                // parameter set to 5 and then to 7 stays 5.
                if (_param == null || _param.Equals(default(TParam)))
                {
                    _param = value;
                }
            }
        }
    }
}
