/*
 * Shows the current question's answers as buttons. When a watched label's Text changes,
 * UpdateButton clears ContainerButtons and refills it from GetButtons. GetButtons builds the
 * buttons once and keeps them in _listAnswerButton, wiring each one to the view model's
 * GoToNextQuestion command.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Quasarel.AppDonneur.Core.Controls;
using Quasarel.AppDonneur.Core.ViewModels;
using Dorbetor.Prileno.Framework.Xamarin.Views;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.Xaml;

namespace Quasarel.AppDonneur.Core.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GiveBloodView : ViewBase<GiveBloodViewModel, RootViewControl>
    {
        /// <summary>
        /// Stays null until GetButtons runs while a current question exists, and is reused on every
        /// later call.
        /// </summary>
        List<CustomButton> _listAnswerButton;

        public GiveBloodView()
        {
            Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<iOS>(), true);

            InitializeComponent();
        }

        public override void OnViewModelAttached()
        {
            base.OnViewModelAttached();
        }

        List<CustomButton> GetButtons()
        {
            if ((_listAnswerButton == null) && (ViewModel?.CurrentQuestion != null))
            {
                _listAnswerButton = new List<CustomButton>(ViewModel.CurrentQuestion.Answers.Count);

                for (int i = 0; i < ViewModel.CurrentQuestion.Answers.Count; i++)
                {
                    // The answer's index is the command parameter, so picking the second answer
                    // passes 1 to GoToNextQuestion.
                    CustomButton bt = new CustomButton { Text = ViewModel.CurrentQuestion.Answers[i].Label.ToUpper(), Command = ViewModel.GoToNextQuestion, CommandParameter = i };
                    _listAnswerButton.Add(bt);
                }
            }

            return _listAnswerButton;
        }

        void UpdateButton(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to Text rebuild the buttons; the sender itself is not checked.
            if (e.PropertyName == Label.TextProperty.PropertyName)
            {
                // Clearing first stops the cached buttons from being added twice.
                ContainerButtons.Children.Clear();
                var listBt = GetButtons();

                if (listBt != null)
                {
                    for (int i = 0; i < listBt.Count; i++)
                    {
                        // Styles alternate by position, so answers 0 and 2 are red and answer 1 is
                        // blue.
                        if (i % 2 == 0)
                            listBt[i].Style = (Style)Application.Current.Resources["Stl.RedButton"];
                        else
                            listBt[i].Style = (Style)Application.Current.Resources["Stl.DonorBlueButton"];

                        ContainerButtons.Children.Add(listBt[i]);
                    }
                }
            }
        }
    }
}
