using Quasarel.AppDonneur.Core.Controls.GestureRecognizers;
using System;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quasarel.AppDonneur.Core.Views
{
    /// <summary>
    ///     Vue des points de collecte.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PlacesView : ContentView
    {
        #region Events

        /// <summary>
        ///     Evénement déclanché lors du clic sur le titre de la vue.
        /// </summary>
        public event EventHandler TitleClicked;

        /// <summary>
        ///     Evénement déclanché lors du déplacement exercé sur le titre de la vue.
        /// </summary>
        public event EventHandler<ResetPanUpdatedEventArgs> TitlePanUpdated;

        #endregion Events


        #region Constructors

        /// <summary>
        ///    Contructeur.
        /// </summary>
        public PlacesView()
        {
            InitializeComponent();
            listCollectEvt.ItemTemplate = new DataTemplate(LoadDataTemplate);
            BindableLayout.SetItemTemplate(placesList, PlaceItemTemplate);
        }
        #endregion Constructors


        #region Public Properties

        /// <summary>
        ///     Obtient ou définit la commande appelée lors du clic sur le bouton de fermeture.
        /// </summary>
        public ICommand CloseClickCommand
        {
            // Backed by a bindable property so the hosting screen can bind the command; null until
            // set.
            get { return (ICommand)GetValue(CloseClickCommandProperty); }
            set { SetValue(CloseClickCommandProperty, value); }
        }

        #endregion Public Properties


        #region Private methods

        /// <summary>
        ///     Evénement déclanché lors du déplacement exercé sur le titre de la vue
        /// </summary>
        private void OnTitlePanUpdated(object sender, ResetPanUpdatedEventArgs e)
        {
            // The sender passed on is the pan recognizer's sender, not this view, so
            // TitlePanUpdated handlers must not cast it to PlacesView.
            TitlePanUpdated?.Invoke(sender, e);
        }

        /// <summary>
        ///     Evénement déclanché lors du clic sur le titre de la vue.
        /// </summary>
        private void Title_Tapped(object sender, EventArgs e)
        {
            // Here the sender is this view, not the tap recognizer.
            TitleClicked?.Invoke(this, e);
        }

        /// <summary>
        ///     En cas de click sur le bouton de fermeture.
        /// </summary>
        private void Close_Clicked(object sender, EventArgs e)
        {
            // With no command bound, pressing close does nothing. The parameter is always null,
            // and CanExecute is not checked first.
            CloseClickCommand?.Execute(null);
        }

        #endregion Private methods
    }
}
