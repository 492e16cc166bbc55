/*
 * Bindable model for a popup that shows a filter and a button caption. Both values are set in the
 * constructor, and each change goes through SetProperty so bound views are notified.
 */
using Quasarel.AppDonneur.Core.Models;
using Dorbetor.Prileno.Framework.Xamarin.Models;

namespace Quasarel.AppDonneur.Core.ViewModels.Popups
{
    /// <summary>
    /// PopupFilterViewModel
    /// </summary>
    public class PopupFilterViewModel : NotifyPropertyChangedBase
    {
        private Filter _filter;
        private string _textButton = null;

        /// <summary>
        /// Constructeur
        /// </summary>
        /// <param name="filter">filter</param>
        /// <param name="textButton">textButton</param>
        public PopupFilterViewModel(Filter filter, string textButton)
        {
            // Assigning through the properties runs SetProperty, so the constructor takes the same
            // path as later updates.
            Filter = filter;
            TextButton = textButton;
        }

        /// <summary>
        /// Filter
        /// </summary>
        public Filter Filter
        {
            get => _filter;
            set => SetProperty(ref _filter, value);
        }

        /// <summary>
        /// TextButton
        /// </summary>
        public string TextButton
        {
            get => _textButton;
            set => SetProperty(ref _textButton, value);
        }
    }
}
