/*
 * Shows a popup page with form error messages and closes it when its button is clicked. Three
 * boolean flags, with only the "other" flag on by default, raise change notifications so bindings
 * against the page can react. The constructor sets the page itself as its binding context, so
 * those bindings can reach the flags.
 */
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static Rg.Plugins.Popup.Pages.PopupPage;

namespace Quasarel.AppDonneur.Core.Views.PopupsViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupFormError : Controls.PopupPage
    {
        private bool _displayMessageMDPError = false;
        private bool _displayMessageDateError = false;
        private bool _displayMessageOtherError = true;

        public bool DisplayMessageMDPError 
        { 
            get => _displayMessageMDPError; 
            set {
                _displayMessageMDPError = value;
                // The name passed must match the property name exactly, or listeners bound to it
                // are not updated.
                OnPropertyChanged("DisplayMessageMDPError");
            } 
        }
        public bool DisplayMessageDateError 
        { 
            get => _displayMessageDateError; 
            set {
                _displayMessageDateError = value;
                OnPropertyChanged("DisplayMessageDateError");
            }
        }
        public bool DisplayMessageOtherError
        { 
            get => _displayMessageOtherError; 
            set {
                _displayMessageOtherError = value;
                OnPropertyChanged("DisplayMessageOtherError");
            }
        }

        public PopupFormError()
        {
            InitializeComponent();
            BindingContext = this;
        }

        async void HidePopup_Clicked(object sender, EventArgs e)
        {
            // Pops the topmost popup from the shared stack, which is this page only while no other
            // popup sits above it.
            await PopupNavigation.Instance.PopAsync();
        }
    }
}
