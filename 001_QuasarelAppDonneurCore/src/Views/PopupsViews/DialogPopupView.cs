/*
 * Shows a modal dialog popup whose texts, title colour and optional image are set through
 * properties and bound to the view itself. Each setter raises a change notification for all
 * properties, so the derived visibility flags refresh along with it. The caller sets the texts and
 * a Callback, then pushes the popup. When either button is tapped, the popup is popped first, and
 * the Callback then receives true for the positive button or false for the negative one. On iOS
 * the buttons are widened when the popup appears.
 */
using System;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quasarel.AppDonneur.Core.Views.PopupsViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DialogPopupView
    {
        #region Fields
        private string _titlePopUp = null;
        private string _message = null;
        private string _title2 = null;
        private string _message2 = null;
        private string _moreInformation = null;
        private string _positiveButtonText = null;
        private string _negativeButtonText = null;
        /// <summary>
        /// Read from the application resources when the field is initialised, before the
        /// constructor body runs, so the resource dictionary must already hold this key by then.
        /// </summary>
        private Color _titleColor = (Color)Xamarin.Forms.Application.Current.Resources["DonorRed"];

        private string _expandableMessageIsVisible;
        string _pathImage = null;
        #endregion

        #region Accesseurs + Propriétés calculées
        public string ExpandableMessageIsVisible
        {
            get { return _expandableMessageIsVisible; }
            set
            {
                _expandableMessageIsVisible = value;
                // A null property name tells bindings that every property changed, which is what
                // refreshes the computed IsVisible flags below; the other setters rely on the
                // same.
                OnPropertyChanged(null);
            }
        }

        public string TitlePopUp
        {
            get => _titlePopUp;
            set
            {
                _titlePopUp = value;
                OnPropertyChanged(null);
            }
        }

        public string Message
        {
            get => _message;
            set
            {
                _message = value;
                OnPropertyChanged(null);
            }
        }

        public string Title2
        {
            get => _title2;
            set
            {
                _title2 = value;
                OnPropertyChanged(null);
            }
        }

        public string Message2
        {
            get => _message2;
            set
            {
                _message2 = value;
                OnPropertyChanged(null);
            }
        }

        public string MoreInformation
        {
            get => _moreInformation;
            set
            {
                _moreInformation = value;
                OnPropertyChanged(null);
            }
        }

        public string PositiveButtonText
        {
            get => _positiveButtonText;
            set
            {
                _positiveButtonText = value;
                OnPropertyChanged(null);
            }
        }

        public string NegativeButtonText
        {
            get => _negativeButtonText;
            set
            {
                _negativeButtonText = value;
                OnPropertyChanged(null);
            }
        }

        public Color TitleColor
        {
            get => _titleColor;
            set
            {
                _titleColor = value;
                OnPropertyChanged(null);
            }
        }

        public string PathImage
        {
            get => _pathImage;
            set
            {
                _pathImage = value;
                OnPropertyChanged(null);
            }
        }

        /// <summary>
        /// Derived values with no backing field; they only update because the setters raise the
        /// all-properties notification. A null or empty path hides the image.
        /// </summary>
        public bool IsImageVisible => !string.IsNullOrEmpty(PathImage);

        /// <summary>
        /// Invoked once per button tap with the user's choice; it must be set before either button
        /// can be tapped.
        /// </summary>
        public Action<bool> Callback { get; set; }

        public bool TitleIsVisible => !string.IsNullOrEmpty(TitlePopUp);

        public bool Title2IsVisible => !string.IsNullOrEmpty(Title2);

        public bool Message2IsVisible => !string.IsNullOrEmpty(Message2);

        public bool MoreInformationIsVisible => !string.IsNullOrEmpty(MoreInformation);
        #endregion

        #region Constructeurs
        public DialogPopupView()
        {
            InitializeComponent();
            // Bindings in the XAML resolve against this popup's own properties rather than a
            // separate view model.
            BindingContext = this;
        }
        #endregion

        #region Méthodes protected/virtual

        #endregion

        #region Méthodes privées


		private async void PositiveButtonClicked(object sender, EventArgs e)
        {
            // The popup is removed before the callback runs, so the callback sees it already
            // closed.
            await PopupNavigation.Instance.PopAsync();
            Callback(true);
        }

		private async void NegativeButtonClicked(object sender, EventArgs e)
        {
            await PopupNavigation.Instance.PopAsync();
            Callback(false);
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            
            if (Device.RuntimePlatform == Device.iOS)
            {
                // Adds 40 units to the current laid-out width, so a button 100 wide is requested
                // at 140.
                _positiveButton.WidthRequest = _positiveButton.Width + 40;
                _negativeButton.WidthRequest = _negativeButton.Width + 40;
            }
        }
        #endregion

        #region Interface Pattern
        #endregion
    }
}
