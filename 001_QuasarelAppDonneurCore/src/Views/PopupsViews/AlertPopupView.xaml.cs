/*
 * Shows an alert popup whose title, message, extra information, button text, title color and
 * message alignment are plain properties on the page itself, bound from XAML. Each setter raises
 * OnPropertyChanged, so values a caller sets after construction still refresh the bound views. The
 * button click pops the top popup, and on iOS the close button is widened each time the page
 * appears.
 */
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quasarel.AppDonneur.Core.Views.PopupsViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlertPopupView : Controls.PopupPage
    {
        public string TitlePopUp
        {
            get => _titlePopUp;
            set
            {
                _titlePopUp = value;
                OnPropertyChanged();
            }
        }

        public string Message
        {
            get => _message;
            set
            {
                _message = value;
                OnPropertyChanged();
            }
        }

        public string MoreInformation
        {
            get => _moreInformation;
            set
            {
                _moreInformation = value;
                OnPropertyChanged();
            }
        }
        
        public string TextButton
        {
            get => _textButton;
            set
            {
                _textButton = value;
                OnPropertyChanged();
            }
        }

        public Color TitleColor
        {
            get => _titleColor;
            set
            {
                _titleColor = value;
                OnPropertyChanged();
            }
        }

        public TextAlignment MessageTextAlignment
        {
            get => _messageTextAlignment; 
            set
            {
                _messageTextAlignment = value;
                OnPropertyChanged();
            }
        }

        private string _titlePopUp = null;

        private string _message = null;

        private string _moreInformation = null;

        private string _textButton = null;

        /// <summary>
        /// Reads the "DonorRed" application resource when the popup is constructed; the cast fails
        /// if that key is absent or holds no Color.
        /// </summary>
        private Color _titleColor = (Color)Application.Current.Resources["DonorRed"];

        /// <summary>
        /// Left unset, this is the enum default, TextAlignment.Start.
        /// </summary>
        private TextAlignment _messageTextAlignment;

        public AlertPopupView()
        {
            InitializeComponent();

            // Binding the page to itself lets the XAML bind directly to the properties above.
            this.BindingContext = this;
        }

        private async void HidePopup_Clicked(object sender, EventArgs e)
        {
            // PopAsync removes whichever popup is topmost, which is this one only if nothing was
            // pushed above it.
            await PopupNavigation.Instance.PopAsync();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            if (Device.RuntimePlatform == Device.iOS)
            {
                // Runs on every appearance, so showing the same instance twice adds 40 twice to
                // the width it has then.
                _closeButton.WidthRequest = _closeButton.Width + 40;
            }
        }
    }
}
