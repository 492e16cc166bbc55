/*
 * Shows a popup that reports the account was not found, echoing the user's submitted name, first
 * name, birth date and email, with a button that closes it.
 */
using Quasarel.AppDonneur.Core.Controls;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Resources;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quasarel.AppDonneur.Core.Views.PopupsViews
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PopupRequestAccessErrorView : PopupPage
    {
        public PopupRequestAccessErrorView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor so the XAML labels exist before their text is
        /// set.
        /// </summary>
        public PopupRequestAccessErrorView(CreateDonneurInput userInput, string textButton = "OK")
          : this()
        {
            // A null input leaves every placeholder empty.
            var message = string.Format(Labels.AccountNotFoundInAdMessageUserInfos, userInput?.Nom, userInput?.Prenom, userInput?.DateNaissance.ToString("dd/MM/yyyy"), userInput?.Email);

            desciptionUserInfosLabel.Text = message;
            closeButton.Text = textButton;
        }

        private async void HidePopup_Clicked(object sender, EventArgs e)
        {
            // Pops the topmost popup.
            await PopupNavigation.Instance.PopAsync();
        }
    }
}
