/*
 * Shows a popup page that binds to itself and exposes titles, messages, a list of link buttons and
 * a title color for its XAML to display. Each setter raises a change notification for its
 * property, and the title, second-title, second-message and more-information setters also raise
 * one for a derived flag that is true only when that text is non-empty. Tapping OK pops the top
 * popup with animation.
 */
using Quasarel.AppDonneur.Core.Controls;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quasarel.AppDonneur.Core.Views.PopupsViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DialogPopupLinksView : PopupPage
    {
        /// <summary>
        /// Unlike most text properties here, this one has no companion flag, so only its own change
        /// is raised.
        /// </summary>
        private string _expandableMessageIsVisible;
        public string ExpandableMessageIsVisible
        {
            get
            {
                return _expandableMessageIsVisible;
            }
            set
            {
                _expandableMessageIsVisible = value;
                this.OnPropertyChanged();
            }
        }

        private string _message2;
        public string Message2
        {
            get
            {
                return _message2;
            }
            set
            {
                _message2 = value;
                this.OnPropertyChanged();
                // Message2IsVisible is computed from Message2, so it must be announced here or
                // bound controls keep the stale value.
                this.OnPropertyChanged(nameof(Message2IsVisible));
            }
        }

        private string _title2;
        public string Title2
        {
            get
            {
                return _title2;
            }
            set
            {
                _title2 = value;
                this.OnPropertyChanged();
                this.OnPropertyChanged(nameof(Title2IsVisible));
            }
        }

        private IList<LinkButton> _linkButtons;
        public IList<LinkButton> LinkButtons
        {
            get => _linkButtons;
            set
            {
                _linkButtons = value;
                this.OnPropertyChanged();
            }
        }

        private string _titlePopUp = null;
        public string TitlePopUp
        {
            get => _titlePopUp;
            set
            {
                _titlePopUp = value;
                this.OnPropertyChanged();
                this.OnPropertyChanged(nameof(TitleIsVisible));
            }
        }

        /// <summary>
        /// No derived flag depends on Message, so only its own change is raised.
        /// </summary>
        private string _message = null;
        public string Message
        {
            get => _message;
            set
            {
                _message = value;
                this.OnPropertyChanged();
            }
        }

        private string _moreInformation = null;
        public string MoreInformation
        {
            get => _moreInformation;
            set
            {
                _moreInformation = value;
                this.OnPropertyChanged();
                this.OnPropertyChanged(nameof(MoreInformationIsVisible));
            }
        }

        /// <summary>
        /// Runs before the constructor body, so Application.Current must already hold a Color under
        /// this key when the page is created.
        /// </summary>
        private Color _titleColor = (Color)Application.Current.Resources["DonorRed"];
        public Color TitleColor
        {
            get => _titleColor;
            set
            {
                _titleColor = value;
                this.OnPropertyChanged();
            }
        }

        public DialogPopupLinksView()
        {
            InitializeComponent();
            // Bindings resolve against this page's own properties, so values set after
            // construction reach the view through OnPropertyChanged.
            BindingContext = this;
        }

        /// <summary>
        /// An empty string counts the same as null, so TitlePopUp = "" gives false.
        /// </summary>
        public bool TitleIsVisible => !string.IsNullOrEmpty(TitlePopUp);

        public bool Title2IsVisible => !string.IsNullOrEmpty(Title2);

        public bool Message2IsVisible => !string.IsNullOrEmpty(Message2);

        public bool MoreInformationIsVisible => !string.IsNullOrEmpty(MoreInformation);

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        private void OKButton_Clicked(object sender, EventArgs e)
        {
            // The returned task is not awaited, so the handler returns before the close animation
            // finishes; it pops whichever popup is on top.
            PopupNavigation.Instance.PopAsync(true);
        }
    }

}
