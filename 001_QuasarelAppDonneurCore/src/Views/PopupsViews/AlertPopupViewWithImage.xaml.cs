/*
 * Code-behind for a popup that binds to itself and shows a title, title colour, messages, an image
 * path and a button label. Each property setter stores its value and raises a change notification
 * for all bindings, and the close handler pops the top popup from the Rg.Plugins popup navigation
 * stack.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quasarel.AppDonneur.Core.Views.PopupsViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AlertPopupViewWithImage
    {
        public AlertPopupViewWithImage()
        {
            InitializeComponent();

            // Binding to itself lets the XAML read these properties straight from this instance.
            BindingContext = this;
        }

        private async void HidePopup_Clicked(object sender, System.EventArgs e)
        {
            // PopAsync removes whichever popup is topmost on the stack.
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PopAsync();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // On iOS only, the close button is widened by 40 units over its rendered width; a
            // 60-unit button gets a WidthRequest of 100.
            if (Device.RuntimePlatform == "iOS")
                _closeButton.WidthRequest = _closeButton.Width + 40;
        }

        private string _message = null;
        public string Message
        {
            get => _message;
            set
            {
                _message = value;
                // A null property name means all properties changed, so every binding re-reads its
                // value, not only Message.
                OnPropertyChanged(null);
            }
        }

        private string _titlePopup;
        public string TitlePopUp
        {
            get => _titlePopup;
            set
            {
                _titlePopup = value;
                OnPropertyChanged(null);
            }
        }

        private string _messageBeforeImage;
        public string MessageBeforeImage
        {
            get => _messageBeforeImage;
            set
            {
                _messageBeforeImage = value;
                OnPropertyChanged(null);
            }
        }

        private Color _titleColor;
        public Color TitleColor
        {
            get => _titleColor;
            set
            {
                _titleColor = value;
                OnPropertyChanged(null);
            }
        }


        private string _textButton = null;
        public string TextButton
        {
            get => _textButton;
            set
            {
                _textButton = value;
                OnPropertyChanged(null);
            }
        }

        private string _pathImage = null;
        public string PathImage
        {
            get => _pathImage;
            set
            {
                _pathImage = value;
                OnPropertyChanged(null);
            }
        }
    }
}
